/*
 * Supplies the view and projection matrices for 3D drawing: the projection is fixed when the
 * camera is built, while the view is rebuilt from ViewPosition on every read.
 */
using Microsoft.Xna.Framework;

namespace SharedCode
{
    /// <summary>
    /// Perspective camera looking from ViewPosition at the origin, with y up.
    /// </summary>
    public class Camera
    {
        public Vector3 ViewPosition;
        Matrix m_projection;

        public Camera(float fieldOfView, float aspectRatio, float nearPlane, float farPlane)
        {
            // fieldOfView is in radians, as CreatePerspectiveFieldOfView takes it.
            m_projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlane, farPlane);
        }

        public Matrix View
        {
            // Built on each get, so a new ViewPosition takes effect at the next read.
            get { return Matrix.CreateLookAt(ViewPosition, Vector3.Zero, Vector3.Up); }
        }
        public Matrix Projection
        {
            get { return m_projection; }
        }
    }
}
