/*
 * Smooths a series with a zero-phase second-order low-pass filter: it pads both ends, runs the
 * recursive filter forward and then backward, and writes the result back into the input array it
 * returns.
 */
using System;

namespace Assessmnets.Reaching{

    public static class ButterworthFilter
    {
        public static double[] Butterworth(double[] indata, double deltaTimeinsec, double CutOff)
        {
            if (indata == null) return null;
            // A cutoff of zero disables filtering.
            if (CutOff == 0) return indata;

            // The sample rate; with tan(cutoff·π/rate) this is the bilinear pre-warp for a
            // second-order low-pass (√2 damping).
            double sampleRate = 1.0 / deltaTimeinsec;
            // Size is the index of the last sample, not the count, so a 5-element input gives Size
            // 4; an empty input fails at indata[0].
            long Size = indata.Length - 1;
            // The work buffer has two padding slots before and after the data so the recursion can
            // reach back two samples at either end.
            double[] Storedata = new double[Size + 4];
            // The output is the same array as the input, so the caller's data is overwritten in
            // place.
            double[] Outputdata = indata;

            for (long i = 0; i < Size; i++)
            {
                Storedata[2 + i] = indata[i];
            }
            // Repeating the first sample into both leading pads starts the recursion from a steady
            // value instead of from zero.
            Storedata[1] = Storedata[0] = indata[0];
            Storedata[Size + 3] = Storedata[Size + 2] = indata[Size];

            // Pre-warped cutoff; for example, 100 Hz sampling with a 10 Hz cutoff gives tan(π/10)
            // ≈ 0.325.
            double ff = Math.Tan(CutOff * Math.PI / sampleRate);
            double ff2 = 1.414213562 * ff;
            double ff3 = ff * ff;
            // Feed-forward gain; with ff ≈ 0.325, ff3 ≈ 0.106 and C0 ≈ 0.106 / 1.565 ≈ 0.0675, and
            // C1 and C2 follow as 2·C0 and C0.
            double C0 = ff3 / (1d + ff2 + ff3);
            double C1 = 2.0 * C0;
            double C2 = C0;
            double C3 = C1 / ff3;
            // C4 and C5 are the feedback weights applied to the previous two filtered outputs.
            double C4 = -2.0 * C0 + C3;
            double C5 = 1d - 2.0 * C0 - C3;

            double[] Storedata2 = new double[Size + 4];
            Storedata2[1] = Storedata2[0] = indata[0];

            // Forward pass: each output mixes the current and previous two inputs with the
            // previous two outputs.
            for (long i = 2; i < (Size + 2); i++)
            {
                Storedata2[i] = C0 * Storedata[i] + C1 * Storedata[i - 1] + C2 * Storedata[i - 2]
                               + C4 * Storedata2[i - 1] + C5 * Storedata2[i - 2];
            }

            // The trailing pads are filled with the last forward result so the backward pass
            // starts from a steady value.
            Storedata2[Size + 3] = Storedata2[Size + 2] = Storedata2[Size + 1];

            double[] Storedata3 = new double[(Size + 2)];
            Storedata3[Size] = Storedata2[Size + 2];
            Storedata3[Size + 1] = Storedata2[Size + 3];
            // Backward pass: -i runs from Size-1 down to 0, and the +2 shift in Storedata2 indices
            // skips its two leading pads, so reading the series in reverse cancels the forward
            // pass's phase lag.
            for (long i = -Size + 1; i <= 0; i++)
            {
                Storedata3[-i] = C0 * Storedata2[-i + 2] + C1 * Storedata2[-i + 3] + C2 * Storedata2[-i + 4]
                                + C4 * Storedata3[-i + 1] + C5 * Storedata3[-i + 2];
            }

            // Only indices 0 to Size-1 are copied back, so the final element keeps its input
            // value.
            for (long i = 0; i < Size; i++)
            {
                Outputdata[i] = Storedata3[i];
            }

            return Outputdata;
        }
    }

}
