/*
 * A proximity detonator that hands its settings to ProximityDetonatorBase. It also stores them in
 * m_proximitySettings and gives itself a fresh detonation timer when constructed.
 */
using System;
using SharedCode;
using SharedCode.Weapons;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Pong.Weapons
{
    public class ProximityDetonator : ProximityDetonatorBase
    {
        public ProximityDetonator(ProximitySettings proximitySettings)
            : base(proximitySettings) 
        {
            try
            {
                this.m_proximitySettings	    = proximitySettings;
                m_detonationTimer               = new Timer();
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }
        public override void Update(SpriteBase owner)
        {
          
        }
    }
}
