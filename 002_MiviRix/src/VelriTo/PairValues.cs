/*
 * Serializable key and value pair, so Unity can save both fields when their types allow it.
 */
namespace VelriTo
{
    [System.Serializable]
    public class PairValues<Tone, Ttwo>
    {
        public Tone key;
        public Ttwo value;

        public PairValues(Tone key, Ttwo value)
        {
            this.key = key;
            this.value = value;
        }
    }
}
