/*
 * Works out a byte fade level for a moment in time by interpolating linearly from Start to End.
 * The base animator supplies the fraction, and FadeSpan reads and writes the base animation span.
 */
namespace RalnoVia.ViewScape.Widgets
{
    using System;

    /// <summary>
    /// Provides a function that calculates fade values given a timestamp.
    /// </summary>
    public class Fader : Animator
    {
        private static readonly byte _DEFAULT_START = 255;
        private static readonly byte _DEFAULT_END = 255;

        private byte _start = _DEFAULT_START;
        private byte _end = _DEFAULT_END;

        public byte Start
        {
            get { return _start; }
            set { _start = value; }
        }

        public byte End
        {
            get { return _end; }
            set { _end = value; }
        }

        public TimeSpan FadeSpan
        {
            get { return this.AnimationSpan; }
            set { this.AnimationSpan = value; }
        }

        public Fader()
        {
            this.Start = _DEFAULT_START;
            this.End = _DEFAULT_END;
        }

        public Fader(byte start, byte end)
        {
            this.Start = start;
            this.End = end;
        }

        public byte Fade(DateTime timeStamp)
        {
            double fraction = base.GetAnimationFraction(timeStamp);

            // The byte subtraction is done as int, so a falling fade works: with Start 255, End 0
            // and fraction 0.5 the value is 255 + (-255 × 0.5) = 127.5, and the cast truncates it
            // to 127.
            byte fadeVal = (byte) ((double) this.Start + ((double) (this.End - this.Start)) * fraction);

            return fadeVal;
        }
    }
}
