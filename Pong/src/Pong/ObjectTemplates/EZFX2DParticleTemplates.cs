/*
 * Supplies named particle-effect settings as XMLParticles objects, each built from a settings path
 * under the ParticleSettings folder and the constant 10. Every property getter constructs a new
 * XMLParticles on each read, so two reads of the same property give two separate objects and never
 * a shared one. The class keeps no state between reads.
 */
using SharedCode;
using EZFX.EZFX2D;

namespace Pong.ObjectTemplates
{
    public class EZFX2DParticleTemplates
    {
        public static XMLParticles FireballImpact
        {
            get
            {
                return new XMLParticles(@".\ParticleSettings\FireballExplosion", 10);
            }
        }
        public static XMLParticles FireballImpact_Blue
        {
            get
            {
                return new XMLParticles(@".\ParticleSettings\FireballExplosionBlue", 10);
            }
        }
        public static XMLParticles FireballImpact_Red
        {
            get
            {
                return new XMLParticles(@".\ParticleSettings\FireballExplosionRed", 10);
            }
        }
        public static XMLParticles BlasterImpact_Blue
        {
            get
            {
                return new XMLParticles(@".\ParticleSettings\BlueBlastballExplosion", 10);
            }
        }
        public static XMLParticles BlasterImpact_Red
        {
            get
            {
                return new XMLParticles(@".\ParticleSettings\RedBlastballExplosion", 10);
            }
        }
    }
}
