/*
 * Pairs a particle settings file path with an effect count and a flag for clamping to the owner.
 * The two-argument constructor leaves that flag false.
 */
namespace SharedCode
{
    public struct XMLParticles
    {
        public int m_EffectCount;
        public string m_ParticleSettingsFile;
        public bool m_clampToOwner;

        public XMLParticles(string xmlFilePath, int effectCount)
        {
            m_EffectCount = effectCount;
            m_ParticleSettingsFile = xmlFilePath;
            m_clampToOwner = false;
        }

        public XMLParticles(string xmlFilePath, int effectCount, bool clampToOwner)
        {
            m_EffectCount = effectCount;
            m_ParticleSettingsFile = xmlFilePath;
            m_clampToOwner = clampToOwner;
        }
    }
}
