using UnityEngine;

namespace AdditionnalCollection
{
    /// <summary>
    /// One combination of obstacles for a difficulty level.
    /// </summary>
    public struct MalusStoreArray
    {
        public int iDifficulty;
        public AI_Malus[] malus;
    }

    /// <summary>
    /// Share of 1-, 2- and 3-lane obstacles for a difficulty level (element[0..2]).
    /// </summary>
    [System.Serializable]
    public struct DifficultyStore
    {
        public float[] element;
    }

    /// <summary>
    /// A playing source with the volume and pitch it returns to on resume.
    /// </summary>
    public class Sound
    {
        public AudioSource asSource;
        public float fVolume;
        public float fPitch;
    }

    public class HighScore
    {
        public string sId;
        public string sName;
        public string sScore;
        public string sRank;
        public string sScoreType;
        public Color bgColor;
    }

    public class Achievement
    {
        public string sId;
        public string sName;
        public string sDescription;
        public bool bUnlocked;
    }
}
