/*
 * Holds three lookup tables of exposure values (AvTable, TvTable and IsoTable) and converts a raw
 * camera shutter value into a time in seconds. Each table row is an ApexEntry holding a Value, its
 * APEX number, that number times twelve as an integer, an EXIF value and ApexStep flags naming
 * which step scales the row belongs to. ApexList's five-argument Add is what lets the tables be
 * written as brace-list rows. RealShutterSpeed is the only conversion: it passes TvTable to
 * FindReal, which walks the Step1_3 rows for the Value closest to the input and returns two to the
 * minus APEX. No method in this class reads AvTable or IsoTable; they are exposed as public data
 * only.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace brameRen.Common.Utils {
    /// <summary>
    /// Supplies the common APEX translation values
    /// </summary>
    public  static class Apex {
        /// <summary>
        /// Short const aliases for the enum members keep each table row's flag column compact.
        /// Because they are compile-time constants, the static table initializers can use them
        /// whatever the field order. Step0 marks the rows that carry no step flag: the first and
        /// last rows of AvTable and the first row of TvTable.
        /// </summary>
        private const ApexStep Step0   = ApexStep.Step0;
        private const ApexStep Step1_1 = ApexStep.Step1_1;
        private const ApexStep Step1_2 = ApexStep.Step1_2;
        /// <summary>
        /// Step1_3 is the only mask FindReal filters by. In TvTable the APEX numbers of its rows
        /// advance by about a third (0, 0.33, 0.67, 1.00 and so on), while Step1_2 rows advance by
        /// halves and Step1_6 rows by about a sixth.
        /// </summary>
        private const ApexStep Step1_3 = ApexStep.Step1_3;
        private const ApexStep Step1_6 = ApexStep.Step1_6;

        /// <summary>
        /// Computes the "real" Shutter Speed from camProperty value
        /// </summary>
        /// <param name="camPropertyValue">The value of the camera property</param>
        /// <returns>The shutter speed</returns>
        public static double RealShutterSpeed(double camPropertyValue) => FindReal(camPropertyValue, TvTable);

        /// <summary>
        /// Does a nearest-row search that stops early. It seeds the best match from row 0 whatever
        /// that row's flags are. It then walks the Step1_3 rows in table order, adopting each row
        /// whose Value is at least as close to the input as the best so far, and stops at the first
        /// row that is farther. The early stop finds the nearest row only because the Value column
        /// rises through the whole list; on an unsorted list it would stop at a local minimum. An
        /// empty list makes lut[0] throw.
        /// </summary>
        private static double FindReal(double value, IReadOnlyList<ApexEntry> lut) {
            // Seeding from lut[0] means the starting distance and APEX come from a row the filter
            // below would skip. In TvTable that Step0 row has the same Value and APEX (14.00) as
            // the next row, so the seed gives the same answer the first filtered row would.
            var delta = Math.Abs(value - lut[0].Value);
            // Only the APEX of the best row is tracked, because the result is computed from it and
            // not from the row's Value.
            var  apex = lut[0].Apex;

            // Where keeps the list order and is evaluated lazily, so the break below also ends the
            // scan of the remaining rows. Rows tagged only Step1_2 or Step1_6 are skipped. Where
            // two rows have nearly the same Value, such as 0.05000000 (APEX 4.50) and 0.05000010
            // (APEX 4.33), only the Step1_3 row can be chosen, so an input of 0.05 resolves to
            // APEX 4.33.
            foreach (var entry in lut.Where(e => (e.Steps & ApexStep.Step1_3) == ApexStep.Step1_3)) {
                // Distance is measured against Value, the column in seconds, so the input must be
                // in those units for the walk to land anywhere sensible.
                var x = Math.Abs(value - entry.Value);
                // Because the test is <=, a tie moves on to the later row, so equal distances
                // resolve to the higher Value. Written as !(x <= delta), the test also breaks when
                // x is NaN. A NaN input therefore stops at the first filtered row, keeps the seed
                // APEX of 14 and returns 2^-14, about 0.000061.
                if (!(x <= delta)) break;
                // delta only shrinks or stays equal, so it always holds the smallest distance seen
                // along the walk so far.
                delta = x;
                apex  = entry.Apex;
            }
            // The result is derived from the APEX number rather than taken from Value, so it is a
            // power of two. Input 0.26 walks down to the 0.25 row (APEX 2.00, distance 0.01) and
            // stops at 0.33333333 (distance about 0.073), returning 2^-2 = 0.25. A match on the
            // 0.2 row gives 2^-2.33 ≈ 0.199. Any input above 3600 ends on that row's APEX of -12
            // and returns 4096. An input of 0 ends on the second row and returns 2^-14.
            return Math.Pow(2, -apex);
        }
        /// <summary>
        /// List of Av 
        /// </summary>
        public static readonly IReadOnlyList<ApexEntry> AvTable = new ApexList {
            { 0.9,       0,  -1,  0.00000, Step0 },
            { 0.9,       0,   0,  0.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 1.0,    0.17,   2,  0.10000, Step1_6   },
            { 1.1,    0.33,   4,  0.27501, Step1_3 | Step1_6   },
            { 1.2,    0.50,   6,  0.52607, Step1_2 | Step1_6   },
            { 1.3,    0.67,   8,  0.75702, Step1_3 | Step1_6   },
            { 1.35,   0.83,  10,  0.80000, Step1_6   },
            { 1.4,    1.00,  12,  0.97085, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 1.5,    1.17,  14,  1.10000, Step1_6   },
            { 1.6,    1.33,  16,  1.35614, Step1_3 | Step1_6   },
            { 1.7,    1.50,  18,  1.53107, Step1_2 | Step1_6   },
            { 1.8,    1.67,  20,  1.69599, Step1_3 | Step1_6   },
            { 1.9,    1.83,  22,  1.85000, Step1_6   },
            { 2.0,    2.00,  24,  2.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 2.1,    2.17,  26,  2.15000, Step1_6   },
            { 2.2,    2.33,  28,  2.33985, Step1_3 | Step1_6   },
            { 2.4,    2.50,  30,  2.52607, Step1_2 | Step1_6   },
            { 2.6,    2.67,  32,  2.64386, Step1_3 | Step1_6   },
            { 2.7,    2.83,  34,  2.80000, Step1_6   },
            { 2.8,    3.00,  36,  2.97085, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 3.0,    3.17,  38,  3.20000, Step1_6   },
            { 3.2,    3.33,  40,  3.35614, Step1_3 | Step1_6   },
            { 3.4,    3.50,  42,  3.53107, Step1_2 | Step1_6   },
            { 3.5,    3.67,  44,  3.61471, Step1_3 | Step1_6   },
            { 3.7,    3.83,  46,  3.81471, Step1_6   },
            { 4.0,    4.00,  48,  4.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 4.2,    4.17,  50,  4.20000, Step1_6   },
            { 4.5,    4.33,  52,  4.33985, Step1_3 | Step1_6   },
            { 4.8,    4.50,  54,  4.52607, Step1_2 | Step1_6   },
            { 5.0,    4.67,  56,  4.64386, Step1_3 | Step1_6   },
            { 5.3,    4.83,  58,  4.84386, Step1_6   },
            { 5.6,    5.00,  60,  4.97085, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 5.9,    5.17,  62,  5.20085, Step1_6   },
            { 6.3,    5.33,  64,  5.31070, Step1_3 | Step1_6   },
            { 6.8,    5.50,  66,  5.53107, Step1_2 | Step1_6   },
            { 7.1,    5.67,  68,  5.65564, Step1_3 | Step1_6   },
            { 7.5,    5.83,  70,  5.80564, Step1_6   },
            { 8.0,    6.00,  72,  6.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 8.5,    6.17,  74,  6.15000, Step1_6   },
            { 9.0,    6.33,  76,  6.33985, Step1_3 | Step1_6   },
            { 9.5,    6.50,  78,  6.49586, Step1_2 | Step1_6   },
            { 10.0,   6.67,  80,  6.64386, Step1_3 | Step1_6   },
            { 10.5,   6.83,  82,  6.80386, Step1_6   },
            { 11.0,   7.00,  84,  6.91886, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 11.5,   7.17,  86,  7.05886, Step1_6   },
            { 12.0,   7.33,  88,  7.16993, Step1_3 | Step1_6   },
            { 13.0,   7.50,  90,  7.40088, Step1_2 | Step1_6   },
            { 14.0,   7.67,  92,  7.61471, Step1_3 | Step1_6   },
            { 15.0,   7.83,  94,  7.81471, Step1_6   },
            { 16.0,   8.00,  96,  8.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 17.0,   8.17,  98,  8.20000, Step1_6   },
            { 18.0,   8.33, 100,  8.33985, Step1_3 | Step1_6   },
            { 19.0,   8.50, 102,  8.49586, Step1_2 | Step1_6   },
            { 20.0,   8.67, 104,  8.64386, Step1_3 | Step1_6   },
            { 21.0,   8.83, 106,  8.80386, Step1_6   },
            { 22.0,   9.00, 108,  8.91886, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 23.5,   9.17, 110,  9.11886, Step1_6   },
            { 25.0,   9.33, 112,  9.28771, Step1_3 | Step1_6   },
            { 27.0,  9.50,  114,  9.50978, Step1_2 | Step1_6   },
            { 29.0,  9.67,  116,  9.71596, Step1_3 | Step1_6   },
            { 30.5,  9.83,  118,  9.85596, Step1_6   },
            { 32.0, 10.00,  120, 10.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 34.0, 10.17,  122, 10.15000, Step1_6   },
            { 36.0, 10.33,  124, 10.33985, Step1_3 | Step1_6   },
            { 38.0,  10.50, 126, 10.57080, Step1_2 | Step1_6   },
            { 40.0,  10.67, 128, 10.71510, Step1_3 | Step1_6   },
            { 42.5, 10.83,  130, 10.81510, Step1_6   },
            { 45.0, 11.00,  132, 10.98371, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 48.0, 11.17,  134, 11.15371, Step1_6   },
            { 51.0, 11.33,  136, 11.34485, Step1_3 | Step1_6   },
            { 54.0,  11.50, 138, 11.56272, Step1_2 | Step1_6   },
            { 57.0,  11.67, 140, 11.71596, Step1_3 | Step1_6   },
            { 60.0,  11.83, 142, 11.91596, Step1_6   },
            { 64.0, 12.00,  144, 12.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 68.0, 12.17,  146, 12.15000, Step1_6   },
            { 72.0, 12.33,  148, 12.37965, Step1_3 | Step1_6   },
            { 76.0, 12.50,  150, 12.53357, Step1_2 | Step1_6   },
            { 81.0, 12.67,  152, 12.75008, Step1_3 | Step1_6   },
            { 85.0,   12.83, 154, 12.85008, Step1_6   },
            { 90.0, 13.00,  156, 12.98371, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 90.0, 13.00,  157, 12.98371, Step0 },
        };

        /// <summary>
        /// List of Tv
        /// </summary>
        public static readonly IReadOnlyList<ApexEntry> TvTable = new ApexList {
            { 0.00006250,  14.00, 169, 13.96578,  Step0 },
            { 0.00006250,  14.00, 168, 13.96578, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 0.00007407,  13.67, 164, 13.72067, Step1_3 | Step1_6 },
            { 0.00008333,  13.50, 162, 13.55075, Step1_2 | Step1_6 },
            { 0.00009524,  13.33, 160, 13.35810, Step1_3 | Step1_6 },
            { 0.00011111,  13.17, 158, 13.17000, Step1_6 },
            { 0.00012500,  13.00, 156, 12.96578, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 0.00014084,  12.83, 154, 12.80000, Step1_6 },
            { 0.00014925,  12.67, 152, 12.70995, Step1_3 | Step1_6 },
            { 0.00015625,  12.50, 150, 12.64386, Step1_2 | Step1_6 },
            { 0.00020000,  12.33, 148, 12.28771, Step1_3 | Step1_6 },
            { 0.00022222,  12.17, 146, 12.16000, Step1_6 },
            { 0.00025000,  12.00, 144, 11.96578, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 0.00028571,  11.83, 142, 11.80000, Step1_6 },
            { 0.00031250,  11.67, 140, 11.64386, Step1_3 | Step1_6 },
            { 0.00033333,  11.50, 138, 11.55075, Step1_2 | Step1_6 },
            { 0.00040000,  11.33, 136, 11.28771, Step1_3 | Step1_6 },
            { 0.00044444,  11.17, 134, 11.10000, Step1_6 },
            { 0.00050000,  11.00, 132, 10.96578, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 0.00057142,  10.83, 130, 10.70000, Step1_6 },
            { 0.00062500,  10.67, 128, 10.64386, Step1_3 | Step1_6 },
            { 0.00066667,  10.50, 126, 10.55075, Step1_2 | Step1_6 },
            { 0.00080000,  10.33, 124, 10.28771, Step1_3 | Step1_6 },
            { 0.00090909,  10.17, 122, 10.10000, Step1_6 },
            { 0.00100000,  10.00, 120, 9.96578, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 0.00111111,  9.83, 118, 9.80000, Step1_6 },
            { 0.00125000,  9.67, 116, 9.64386, Step1_3 | Step1_6 },
            { 0.00142857,  9.50, 114, 9.45121, Step1_2 | Step1_6 },
            { 0.00156250,  9.33, 112, 9.32193, Step1_3 | Step1_6 },
            { 0.00178571,  9.17, 110, 9.10000, Step1_6 },
            { 0.00200000,  9.00, 108, 8.96578, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 0.00222222,  8.83, 106, 8.70000, Step1_6 },
            { 0.00250000,  8.67, 104, 8.64386, Step1_3 | Step1_6 },
            { 0.00285714,  8.50, 102, 8.45121, Step1_2 | Step1_6 },
            { 0.00312500,  8.33, 100, 8.32193, Step1_3 | Step1_6 },
            { 0.00357142,  8.17,  98, 8.10000, Step1_6 },
            { 0.00400000,  8.00,  96, 7.96578, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 0.00444444,  7.83,  94, 7.80000, Step1_6 },
            { 0.00500000,  7.67,  92, 7.64386, Step1_3 | Step1_6 },
            { 0.00555556,  7.50,  90, 7.49185, Step1_2 | Step1_6 },
            { 0.00625000,  7.33,  88, 7.32193, Step1_3 | Step1_6 },
            { 0.00714286,  7.17,  86, 7.10000, Step1_6 },
            { 0.00800000,  7.00,  84, 6.96578, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 0.00909091,  6.83,  82, 6.80000, Step1_6 },
            { 0.01000000,  6.67,  80, 6.64386, Step1_3 | Step1_6 },
            { 0.01111111,  6.50,  78, 6.49185, Step1_2 | Step1_6 },
            { 0.01250000,  6.33,  76, 6.32193, Step1_3 | Step1_6 },
            { 0.01428571,  6.17,  74, 6.10000, Step1_6 },
            { 0.01666667,  6.00,  72, 5.90689, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 0.01818182,  5.83,  70, 5.80000, Step1_6 },
            { 0.02000000,  5.67,  68, 5.64386, Step1_3 | Step1_6 },
            { 0.02222222,  5.50,  66, 5.49185, Step1_2 | Step1_6 },
            { 0.02500000,  5.33,  64, 5.32193, Step1_3 | Step1_6 },
            { 0.02857143,  5.17,  62, 5.10000, Step1_6 },
            { 0.03333333,  5.00,  60, 4.90689, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 0.03571428,  4.83,  58, 4.80000, Step1_6 },
            { 0.04000000,  4.67,  56, 4.64386, Step1_3 | Step1_6 },
            { 0.05000000,  4.50,  54, 4.32193, Step1_2 | Step1_6 },
            { 0.05000010,  4.33,  52, 4.32193, Step1_3 },
            { 0.05555555,  4.17,  50, 4.10000, Step1_6 },
            { 0.06666667,  4.00,  48, 3.90689, Step1_1 | Step1_2 | Step1_3 },
            { 0.06666670,  3.83,  46, 3.90689, Step1_6 },
            { 0.07692308,  3.67,  44, 3.70044, Step1_3 | Step1_6 },
            { 0.10000000,  3.50,  42, 3.32193, Step1_2 | Step1_6 },
            { 0.10000010,  3.33,  40, 3.32193, Step1_3 },
            { 0.11111111,  3.17,  38, 3.10000, Step1_6 },
            { 0.12500000,  3.00,  36, 3.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 0.14285714,  2.83,  34, 2.80000, Step1_6 },
            { 0.16666667,  2.67,  32, 2.58496, Step1_3 | Step1_6 },
            { 0.16666700,  2.50,  30, 2.58496, Step1_2  },
            { 0.20000000,  2.33,  28, 2.32193, Step1_3 | Step1_6 },
            { 0.23000000,  2.17,  26, 2.10000, Step1_6 },
            { 0.25000000,  2.00,  24, 2.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 0.30000000,  1.83,  22, 1.80000, Step1_6 },
            { 0.33333333,  1.67,  20, 1.58496, Step1_3 | Step1_6 },
            { 0.33333433,  1.50,  18, 1.58496, Step1_2 },
            { 0.40000000,  1.33,  16, 1.32193, Step1_3 | Step1_6 },
            { 0.45000000,  1.17,  14, 1.10000, Step1_6 },
            { 0.50000000,  1.00,  12, 1.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 0.55000000,  0.83,  10, 0.80000, Step1_6 },
            { 0.60000000,  0.67,   8, 0.73697, Step1_3 | Step1_6 },
            { 0.70000000,  0.50,   6, 0.51457, Step1_2 | Step1_6 },
            { 0.80000000,  0.33,   4, 0.32193, Step1_3 | Step1_6 },
            { 0.90000000,  0.17,   2, 0.10000, Step1_6 },
            { 1.00000000,   0.00,  0, 0.00000,  Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 1.10000000,  -0.17, -2, -0.10000, Step1_6 },
            { 1.30000000,  -0.33, -4, -0.37851, Step1_3 | Step1_6 },
            { 1.50000000,  -0.50, -6, -0.58496, Step1_2 | Step1_6 },
            { 1.60000000,  -0.67, -8, -0.67807, Step1_3 | Step1_6 },
            { 1.75000000,  -0.83, -10, -0.80000, Step1_6 },
            { 2.00000000,  -1.00, -12, -1.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 2.20000000,  -1.17, -14, -1.10000, Step1_6 },
            { 2.50000000,  -1.33, -16, -1.32193, Step1_3 | Step1_6 },
            { 3.00000000,  -1.50, -18, -1.58496, Step1_2 | Step1_6 },
            { 3.00000100,  -1.67, -20, -1.58496, Step1_3 },
            { 3.50000000,  -1.83, -22, -1.80000, Step1_6 },
            { 4.00000000,  -2.00, -24, -2.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 4.50000000,  -2.17, -26, -2.10000, Step1_6 },
            { 5.00000000,  -2.33, -28, -2.32193, Step1_3 | Step1_6 },
            { 6.00000000,  -2.50, -30, -2.58496, Step1_2 | Step1_6 },
            { 6.00000100,  -2.67, -32, -2.58496, Step1_3 },
            { 7.00000000,  -2.83, -34, -2.80000, Step1_6 },
            { 8.00000000,  -3.00, -36, -3.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 9.00000000,  -3.17, -38, -3.10000, Step1_6 },
            { 10.00000000,  -3.33, -40, -3.32193, Step1_3 | Step1_6 },
            { 10.00000100,  -3.50, -42, -3.32193, Step1_2 },
            { 13.00000000,  -3.67, -44, -3.70044, Step1_3 | Step1_6 },
            { 14.00000000,  -3.83, -46, -3.90689, Step1_6 },
            { 15.00000000,  -4.00, -48, -3.90689, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 17.00000000,  -4.17, -50, -4.10000, Step1_6 },
            { 20.00000000,  -4.33, -52, -4.32193, Step1_3 | Step1_6 },
            { 20.00000100,  -4.50, -54, -4.32193, Step1_2 },
            { 25.00000000,  -4.67, -56, -4.64386, Step1_3 },
            { 25.00000100,  -4.83, -58, -4.64386, Step1_6 },
            { 30.00000000,  -5.00, -60, -4.90689, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 34.00000000,  -5.17, -62, -5.08746, Step1_6 },
            { 40.00000000,  -5.33, -64, -5.32193, Step1_3 | Step1_6 },
            { 45.00000000,  -5.50, -66, -5.49185, Step1_2 | Step1_6 },
            { 50.00000000,  -5.67, -68, -5.64386, Step1_3 | Step1_6 },
            { 53.00000000,  -5.83, -70, -5.72792, Step1_6 },
            { 60.00000000,  -6.00, -72, -5.90689, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 67.00000000,  -6.17, -74, -6.06609, Step1_6 },
            { 80.00000000,  -6.33, -76, -6.32193, Step1_3 | Step1_6 },
            { 90.00000000,  -6.50, -78, -6.49185, Step1_2 | Step1_6 },
            { 100.00000000,  -6.67, -80, -6.64386, Step1_3 | Step1_6 },
            { 107.00000000,  -6.83, -82, -6.74147, Step1_6 },
            { 120.00000000,  -7.00, -84, -6.90689, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 135.00000000,  -7.17, -86, -7.07682, Step1_6 },
            { 150.00000000,  -7.33, -88, -7.22882, Step1_3 | Step1_6 },
            { 180.00000000,  -7.50, -90, -7.49185, Step1_2 | Step1_6 },
            { 210.00000000,  -7.67, -92, -7.71425, Step1_3 | Step1_6 },
            { 214.00000000,  -7.83, -94, -7.74147, Step1_6 },
            { 240.00000000,  -8.00, -96, -7.90689, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 269.00000000,  -8.17, -98, -8.07146, Step1_6 },
            { 300.00000000,  -8.33, -100, -8.22882, Step1_3 | Step1_6 },
            { 360.00000000,  -8.50, -102, -8.49185, Step1_2 | Step1_6 },
            { 420.00000000,  -8.67, -104, -8.71425, Step1_3 | Step1_6 },
            { 428.00000000,  -8.83, -106, -8.74147, Step1_6 },
            { 480.00000000,  -9.00, -108, -8.90689, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 539.00000000,  -9.17, -110, -9.07414, Step1_6 },
            { 600.00000000,  -9.33, -112, -9.22882, Step1_3 | Step1_6 },
            { 720.00000000,  -9.50, -114, -9.49185, Step1_2 | Step1_6 },
            { 750.00000000,  -9.67, -116, -9.55075, Step1_3 | Step1_6 },
            { 855.00000000,  -9.83, -118, -9.73978, Step1_6 },
            { 900.00000000, -10.00, -120, -9.81378, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 1078.00000000, -10.17, -122, -10.07414, Step1_6 },
            { 1200.00000000, -10.33, -124, -10.22882, Step1_3 | Step1_6 },
            { 1350.00000000, -10.50, -126, -10.39874, Step1_2 | Step1_6 },
            { 1500.00000000, -10.67, -128, -10.55075, Step1_3 | Step1_6 },
            { 1711.00000000, -10.83, -130, -10.74062, Step1_6 },
            { 1800.00000000, -11.00, -132, -10.81378, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 2155.00000000, -11.17, -134, -11.07347, Step1_6},
            { 2400.00000000, -11.33, -136, -11.22882, Step1_3 | Step1_6 },
            { 2700.00000000, -11.50, -138, -11.39874, Step1_2 | Step1_6 },
            { 3000.00000000, -11.67, -140, -11.55075, Step1_3 | Step1_6 },
            { 3421.00000000, -11.83, -142, -11.74020, Step1_6 },
            { 3600.00000000, -12.00, -144, -11.81378, Step1_1 | Step1_2 | Step1_3 | Step1_6 }
        };

        /// <summary>
        /// List of ISO
        /// </summary>
        public static readonly IReadOnlyList<ApexEntry> IsoTable = new ApexList {
            { 0.8,  -2.00,    -25, -2.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 0.8,  -2.00,    -24, -2.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 1.0,  -1.60,    -20, -1.60000, Step1_3 | Step1_6},
            { 1.2,  -1.30,    -16, -1.30000, Step1_3 | Step1_6},
            { 1.6,  -1.00,    -12, -1.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 2.0,  -0.60,     -8, -0.60000, Step1_3 | Step1_6},
            { 2.5,  -0.30,     -4, -0.30000, Step1_3 | Step1_6},
            { 3.0,   0.00,      0,  0.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 4.0,   0.30,      4,  0.30000, Step1_3 | Step1_6},
            { 5.0,   0.60,      8,  0.60000, Step1_3 | Step1_6},
            { 6.0,   1.00,     12,  1.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 8.0,   1.30,     16,  1.30000, Step1_3 | Step1_6},
            { 9.0,   1.45,     18,  1.45000, Step1_2 | Step1_6},
            { 10.0,   1.60,     20,  1.60000, Step1_3 | Step1_6},
            { 12.0,   2.00,     24,  2.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 16.0,   2.30,     28,  2.30000, Step1_3 | Step1_6},
            { 18.0,   2.45,     30,  2.45000, Step1_2 | Step1_6},
            { 20.0,   2.60,     32,  2.60000, Step1_3 | Step1_6},
            { 25.0,   3.00,     36,  3.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 32.0,   3.30,     40,  3.30000, Step1_3 | Step1_6},
            { 35.0,   3.45,     42,  3.45000, Step1_2 | Step1_6},
            { 40.0,   3.60,     44,  3.60000, Step1_3 | Step1_6},
            { 50.0,   4.00,     48,  4.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 64.0,   4.30,     52,  4.30000, Step1_3 | Step1_6},
            { 70.0,   4.45,     54,  4.45000, Step1_2 | Step1_6},
            { 80.0,   4.60,     56,  4.60000, Step1_3 | Step1_6},
            { 100.0,   5.00,     60,  5.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 125.0,   5.30,     64,  5.30000, Step1_3 | Step1_6},
            { 140.0,   5.45,     66,  5.45000, Step1_2 | Step1_6},
            { 160.0,   5.60,     68,  5.60000, Step1_3 | Step1_6},
            { 200.0,   6.00,     72,  6.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 250.0,   6.30,     76,  6.30000, Step1_3 | Step1_6},
            { 280.0,   6.45,     78,  6.45000, Step1_2 | Step1_6},
            { 320.0,   6.60,     80,  6.60000, Step1_3 | Step1_6},
            { 400.0,   7.00,     84,  7.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 500.0,   7.30,     88,  7.30000, Step1_3 | Step1_6},
            { 560.0,   7.45,     90,  7.45000, Step1_2 | Step1_6},
            { 640.0,   7.60,     92,  7.60000, Step1_3 | Step1_6},
            { 800.0,   8.00,     96,  8.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 1000.0,   8.30,    100,  8.30000, Step1_3 | Step1_6},
            { 1100.0,   8.45,    102,  8.45000, Step1_2 | Step1_6},
            { 1250.0,   8.60,    104,  8.60000, Step1_3 | Step1_6},
            { 1600.0,   9.00,    108,  9.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 2000.0,   9.30,    112,  9.30000, Step1_3 | Step1_6},
            { 2200.0,   9.45,    114,  9.45000, Step1_2 | Step1_6},
            { 2500.0,   9.60,    116,  9.60000, Step1_3 | Step1_6},
            { 3200.0,  10.00,    120, 10.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 4000.0,  10.30,    124, 10.30000, Step1_3 | Step1_6},
            { 4400.0,  10.45,    126, 10.45000, Step1_2 | Step1_6},
            { 5000.0,  10.60,    128, 10.60000, Step1_3 | Step1_6},
            { 6400.0,  11.00,    132, 11.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 8000.0,  11.30,    136, 11.30000, Step1_3 | Step1_6},
            { 8800.0,  11.45,    138, 11.45000, Step1_2 | Step1_6},
            { 10000.0,  11.60,    140, 11.60000, Step1_3 | Step1_6},
            { 12800.0,  12.00,    144, 12.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 16000.0,  12.30,    148, 12.30000, Step1_3 | Step1_6},
            { 17600.0,  12.45,    150, 12.45000, Step1_2 | Step1_6},
            { 20000.0,  12.60,    152, 12.60000, Step1_3 | Step1_6},
            { 25600.0,  13.00,    156, 13.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 32000.0,  13.30,    160, 13.30000, Step1_3 | Step1_6},
            { 35200.0,  13.45,    162, 13.45000, Step1_2 | Step1_6},
            { 40000.0,  13.60,    164, 13.60000, Step1_3 | Step1_6},
            { 51200.0,  14.00,    168, 14.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 64000.0,  14.30,    172, 14.30000, Step1_3 | Step1_6},
            { 70400.0,  14.45,    174, 14.45000, Step1_2 | Step1_6},
            { 80000.0,  14.60,    176, 14.60000, Step1_3 | Step1_6},
            { 102400.0,  15.00,    180, 15.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 125000.0,  15.30,    184, 15.30000, Step1_3 | Step1_6},
            { 160000.0,  15.60,    188, 15.60000, Step1_3 | Step1_6},
            { 204800.0,  16.00,    192, 16.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
            { 250000.0,  16.30,    196, 16.30000, Step1_3 | Step1_6},
            { 320000.0,  16.66,    200, 16.66000, Step1_3 | Step1_6},
            { 409600.0,  17.00,    204, 17.00000, Step1_1 | Step1_2 | Step1_3 | Step1_6 },
        };

        /// <summary>
        /// Repesents an apex entry
        /// </summary>
        public class ApexEntry {
            /// <summary>
            /// Creates a new <see cref="ApexEntry"/>
            /// </summary>
            /// <param name="value">The value</param>
            /// <param name="apex">The Apex</param>
            /// <param name="apex12">The apex12 integer</param>
            /// <param name="exif">The EXIF defaukt value</param>
            /// <param name="steps">The camera steps this entry belongs to</param>
            public ApexEntry(double value, double apex, int apex12, double exif, ApexStep steps) {
                // Stores the arguments unchanged, with no range or consistency checks, so nothing
                // enforces a link between Apex12 and Apex. For example, the row with APEX 0.33
                // stores 4, since 0.33 × 12 = 3.96 rounds to 4. All properties are get-only, so an
                // entry cannot change after construction.
                Value   = value;
                Apex    =  apex;
                Apex12  = apex12;
                Exif    = exif;
                // Steps is a flag combination, so one row can belong to several step scales at
                // once. A row built with Step0 belongs to none, and no non-zero mask test will
                // select it.
                Steps   = steps;
            }
            /// <summary>
            /// Gets the value
            /// </summary>
            public double Value { get; }
            /// <summary>
            /// Gets the APEX number
            /// </summary>
            public double Apex { get; }
            /// <summary>
            /// Gets the APEX number * 12 to avoid float calculations
            /// </summary>
            public int Apex12 {  get; }
            /// <summary>
            /// Gets the EXIF default value
            /// </summary>
            public double Exif { get; }
            /// <summary>
            /// Gets the camera values match this entry
            /// </summary>
            public ApexStep Steps { get; }
        }
        /// <summary>
        /// Lets the tables use collection-initializer syntax. C# turns each braced five-value row
        /// into a call to the Add below, which wraps the values in an ApexEntry. The class is
        /// private, and each table is exposed only through its IReadOnlyList&lt;ApexEntry&gt;
        /// field.
        /// </summary>
        private class ApexList:List<ApexEntry> {
            /// <summary>
            /// Arguments go through in order as Value, APEX, APEX times twelve, EXIF and steps. The
            /// first parameter becomes Value in every table, including TvTable and IsoTable,
            /// whatever its name.
            /// </summary>
            public void Add(double aperture, double apex, int apex12, double exif, ApexStep steps) =>
                base.Add(new ApexEntry(aperture, apex, apex12, exif, steps));
        }
        /// <summary>
        /// [Flags] with power-of-two members lets a row combine memberships with |, and FindReal
        /// tests one membership with (Steps &amp; mask) == mask. Step0 is zero, so that test is
        /// false for every non-zero mask. Combined values print as comma-separated member names,
        /// such as "Step1_3, Step1_6".
        /// </summary>
        [Flags]
        public enum ApexStep { Step0 = 0, Step1_1 = 1, Step1_2 = 2, Step1_3 = 4, Step1_6 = 8, }
    }
}
