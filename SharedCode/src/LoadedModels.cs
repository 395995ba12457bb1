using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SharedCode
{
    /// <summary>
    /// Model cache: each path is loaded once and shared by every manager that names it.
    /// </summary>
    public static class LoadedModels
    {
        static Dictionary<string, Model> mModels = new Dictionary<string, Model>();

        public static Model Load(ContentManager content, string path)
        {
            Model model;
            if (!mModels.TryGetValue(path, out model))
            {
                model = content.Load<Model>(path);
                mModels[path] = model;
            }
            return model;
        }
    }

    /// <summary>
    /// Draws one model for many sprites. Each sprite is drawn in turn with the shared model.
    /// </summary>
    public class InstanceRenderer
    {
        Model m_model;
        Matrix[] m_boneTransforms;

        public Model InstancedModel
        {
            get { return m_model; }
        }

        public void LoadContent(string modelPath)
        {
            try
            {
                m_model = LoadedModels.Load(Shared.Content, modelPath);
                m_boneTransforms = new Matrix[m_model.Bones.Count];
                m_model.CopyAbsoluteBoneTransformsTo(m_boneTransforms);
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        public void Draw(ref SpriteBase[] sprites)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                // Sprites of an instanced group load no model of their own, so they take the
                // shared bone transforms.
                if (sprites[i].m_matrices == null)
                {
                    sprites[i].m_matrices = m_boneTransforms;
                }
                sprites[i].Draw3DContent(ref m_model);
            }
        }
    }
}
