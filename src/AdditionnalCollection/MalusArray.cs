/*
 * Struct wrapping an AI_Malus array, read and written through its indexer.
 */
namespace AdditionnalCollection
{
    public struct MalusArray
    {
        public AI_Malus[] malus;
        public AI_Malus this[int index]
        {
            get { return malus[index]; }
            set { malus[index] = value; }
        }
    }
}
