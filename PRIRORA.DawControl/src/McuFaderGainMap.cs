/*
 * Holds one table per DAW that pairs PRIRORA decibel gains with MCU fader positions, stored as
 * static dictionaries. Every table starts with the same -10000 dB entry at position 0 and ends
 * with an entry at position 1023. The generic, Logic Pro, Cubase/Nuendo 6, Ableton Live and Mixbus
 * tables are complete in their initializers. For Pyramix, Studio One, Luna, Reaper and
 * Cubase/Nuendo 12, the static constructor adds the entries above 6 dB, choosing them through the
 * 12 dB cap in GetMaxMappedFaderDB, and the runtime finishes this before any getter reads a table.
 * Each public getter copies one table into two parallel read-only lists, so the same index in both
 * lists gives one decibel value and its fader position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Maps PRIRORA decibel values to MCU fader position values (0 to 1023) for each supported DAW.
    /// <para>
    /// MCU protocol values include min and max fader positions, but how they relate to
    /// decibels is otherwise arbitrarily defined by each DAW.
    /// Receiving controllers have no way of knowing where an MCU
    /// fader sits with respect to the decibel value that produced it.
    /// </para>
    /// <para>
    /// To implement smooth bidirectional fader touch control between
    /// PRIRORA touch screen and the faders of controlling DAWs, we
    /// use an explicit lookup table per DAW that maps PRIRORA decibel gain to
    /// exact MCU fader position values.
    /// </para>
    /// <para>
    /// Each table starts with a bottom clamp and ends with a top clamp at the
    /// highest fader position, so values beyond the mapped range are clamped to
    /// the lowest and highest entries.
    /// </para>
    /// </summary>
    public static class McuFaderGainMap
    {
        /// <summary>
        /// Generic MCU table with ten mapped points, from -84 dB at position 16 up to 5 dB at 972,
        /// plus the two clamps, for twelve entries in all. The top key comes from
        /// GetMaxMappedFaderDB(10), which returns 10, so the table ends with 10 dB at 1023.
        /// Collection initializers call Add, so a repeated key in this or any other table throws
        /// while the type initializes, and then no member of the class can be used. The steps are
        /// coarse: 0 dB is 800 and 5 dB is 972, so 172 positions cover 5 dB.
        /// </summary>
        private static readonly Dictionary<double, double> s_priroraToGenericMcuDaw = new Dictionary<double, double>()
        {
            { -10000, 0 }, // bottom clamp for all DAW maps

            { -84.0, 16 }, // bottom for generic MCU

            { -60, 70 },
            { -50, 102 },
            { -40, 164 },
            { -30, 288 },
            { -20, 414 },
            { -10, 538 },
            { -5, 670 },
            { 0, 800 },
            { 5, 972 },

            { GetMaxMappedFaderDB(10), 1023 }, // top clamp for generic MCU, which can go up to 10db
        };

        /// <summary>
        /// Can't use default translation map, since Logic Pro bunches high-value db readings
        /// at the very upper end of its fader area.
        /// </summary>
        private static readonly Dictionary<double, double> s_priroraToLogicProDaw = new Dictionary<double, double>()
        {
            { -10000, 0 }, // bottom clamp for all DAW maps

            // original logic pro values
            { -85.0, 9 },  // Minus infinity
            { -82.0, 10 },
            { -76.0, 11 },
            { -70.0, 12 },
            { -69.0, 13 },
            { -68.0, 15 },
            { -67.0, 16 },
            { -66.0, 18 },
            { -65.0, 20 },
            { -64.0, 21 },
            { -63.0, 23 },
            { -62.0, 25 },
            { -61.0, 26 },
            { -60.0, 28 },
            { -59.0, 34 },
            { -58.0, 40 },
            { -57.0, 47 },
            { -56.0, 54 },
            { -55.0, 62 },
            { -54.0, 68 },
            { -53.0, 74 },
            { -52.0, 79 },
            { -51.0, 85 },
            { -50.0, 90 },
            { -49.0, 98 },
            { -48.0, 105 },
            { -47.0, 112 },
            { -46.0, 119 },
            { -45.0, 126 },
            { -44.0, 133 },
            { -43.0, 139 },
            { -42.0, 146 },
            { -41.0, 153 },
            { -40.0, 160 },
            { -39.0, 166 },
            { -38.0, 171 },
            { -37.0, 178 },
            { -36.0, 184 },
            { -35.0, 191 },
            { -34.0, 203 },
            { -33.0, 216 },
            { -32.0, 228 },
            { -31.0, 238 },
            { -30.0, 249 },
            { -29.0, 257 },
            { -28.0, 265 },
            { -27.0, 273 },
            { -26.0, 282 },
            { -25.0, 291 },
            { -24.0, 300 },
            { -23.0, 309 },
            { -22.0, 316 },
            { -21.0, 323 },
            { -20.0, 330 },
            { -19.0, 345 },
            { -18.0, 360 },
            { -17.0, 375 },
            { -16.0, 391 },
            { -15.0, 404 },
            { -14.0, 418 },
            { -13.0, 433 },
            { -12.0, 448 },
            { -11.0, 461 },
            { -10.0, 475 },
            { -9.0, 511 },
            { -8.0, 546 },
            { -7.0, 581 },
            { -6.0, 617 },
            { -5.0, 653 },
            { -4.0, 678 },
            { -3.0, 702 },
            { -2.0, 727 },
            { -1.0, 752 },
            { 0.0, 777 },
            { 1.0, 802 },
            { 2.0, 828 },
            { 3.0, 853 },
            { 4.0, 878 },
            { 5.0, 903 },
            { 6.0, 927 },
            { 12.0, 1023 },
        };

        /// <summary>
        /// Cubase/Nuendo 6 table, complete in its initializer; the static constructor never touches
        /// it. It already ends with 12 dB at 1023 and reaches down to -120 dB at position 1. There
        /// are no points between 6 dB (955) and 12 dB, so 68 positions cover those 6 dB. Spacing
        /// near unity is uneven: 0 dB is 804, 1 dB is 823 and 5 dB is 930. Below -70 dB, several
        /// keys can be two or more decibels apart for a single position, for example -120 dB at 1
        /// and -114 dB at 2.
        /// </summary>
        private static readonly Dictionary<double, double> s_priroraToCubaseNuendoSixDaw = new Dictionary<double, double>()
        {
            { -10000, 0 }, // bottom clamp for all DAW maps

            // original cubase/nuendo 6.5 values
            { -120.0, 1 },
            { -114.0, 2 },
            { -107.0, 3 },
            { -102.0, 4 },
            { -98.0, 5 },
            { -95.0, 6 },
            { -92.0, 7 },
            { -90.0, 8 },
            { -88.0, 9 },
            { -86.0, 10 },
            { -85.0, 11 },
            { -83.0, 12 },
            { -81.0, 13 },
            { -80.0, 14 },
            { -79.0, 15 },
            { -78.0, 16 },
            { -77.0, 17 },
            { -76.0, 18 },
            { -75.0, 19 },
            { -74.0, 20 },
            { -73.0, 21 },
            { -72.0, 23 },
            { -71.0, 24 },
            { -70.0, 25 },
            { -69.0, 27 },
            { -68.0, 29 },
            { -67.0, 30 },
            { -66.0, 32 },
            { -65.0, 34 },
            { -64.0, 36 },
            { -63.0, 38 },
            { -62.0, 41 },
            { -61.0, 43 },
            { -60.0, 46 },
            { -59.0, 50 },
            { -58.0, 56 },
            { -57.0, 61 },
            { -56.0, 67 },
            { -55.0, 73 },
            { -54.0, 80 },
            { -53.0, 86 },
            { -52.0, 94 },
            { -51.0, 101 },
            { -50.0, 110 },
            { -49.0, 115 },
            { -48.0, 120 },
            { -47.0, 125 },
            { -46.0, 131 },
            { -45.0, 137 },
            { -44.0, 144 },
            { -43.0, 151 },
            { -42.0, 158 },
            { -41.0, 166 },
            { -40.0, 175 },
            { -39.0, 184 },
            { -38.0, 194 },
            { -37.0, 205 },
            { -36.0, 216 },
            { -35.0, 228 },
            { -34.0, 241 },
            { -33.0, 254 },
            { -32.0, 269 },
            { -31.0, 284 },
            { -30.0, 300 },
            { -29.0, 309 },
            { -28.0, 319 },
            { -27.0, 330 },
            { -26.0, 341 },
            { -25.0, 354 },
            { -24.0, 366 },
            { -23.0, 380 },
            { -22.0, 394 },
            { -21.0, 409 },
            { -20.0, 426 },
            { -19.0, 435 },
            { -18.0, 445 },
            { -17.0, 456 },
            { -16.0, 468 },
            { -15.0, 480 },
            { -14.0, 493 },
            { -13.0, 506 },
            { -12.0, 521 },
            { -11.0, 536 },
            { -10.0, 553 },
            { -9.0, 576 },
            { -8.0, 601 },
            { -7.0, 627 },
            { -6.0, 654 },
            { -5.0, 678 },
            { -4.0, 697 },
            { -3.0, 719 },
            { -2.0, 744 },
            { -1.0, 772 },
            { 0.0, 804 },
            { 1.0, 823 },
            { 2.0, 845 },
            { 3.0, 870 },
            { 4.0, 898 },
            { 5.0, 930 },
            { 6.0, 955 },
            { 12.0, 1023 },
        };

        /// <summary>
        /// Studio One table. Its initializer stops at 6 dB at position 925, and the static
        /// constructor adds 7 to 10 dB so that 10 dB reaches 1023. Below -61 dB, each 2 dB step
        /// moves one position (-141 dB is 1, -139 dB is 2). From -59 dB to -40 dB the steps are
        /// about 6 per dB. From -40 dB to -10 dB they are about 12 per dB. Above -10 dB they are 24
        /// to 25 per dB, for example -10 dB is 532 and -9 dB is 557.
        /// </summary>
        private static readonly Dictionary<double, double> s_priroraToStudioOneDaw = new Dictionary<double, double>()
        {
            { -10000, 0 }, // bottom clamp for all DAW maps

            // original Studio One values
            { -141.0, 1 },
            { -139.0, 2 },
            { -137.0, 3 },
            { -135.0, 4 },
            { -133.0, 5 },
            { -131.0, 6 },
            { -129.0, 7 },
            { -127.0, 8 },
            { -125.0, 9 },
            { -123.0, 10 },
            { -121.0, 11 },
            { -119.0, 12 },
            { -117.0, 13 },
            { -115.0, 14 },
            { -113.0, 15 },
            { -111.0, 16 },
            { -109.0, 17 },
            { -107.0, 18 },
            { -105.0, 19 },
            { -102.0, 20 },
            { -100.0, 21 },
            { -98.0, 22 },
            { -96.0, 23 },
            { -94.0, 24 },
            { -92.0, 25 },
            { -90.0, 26 },
            { -88.0, 27 },
            { -86.0, 28 },
            { -84.0, 29 },
            { -82.0, 30 },
            { -80.0, 31 },
            { -78.0, 32 },
            { -76.0, 33 },
            { -74.0, 34 },
            { -72.0, 35 },
            { -70.0, 36 },
            { -68.0, 37 },
            { -66.0, 38 },
            { -64.0, 39 },
            { -61.0, 40 },
            { -59.0, 47 },
            { -58.0, 53 },
            { -57.0, 59 },
            { -56.0, 65 },
            { -55.0, 71 },
            { -54.0, 77 },
            { -53.0, 83 },
            { -52.0, 90 },
            { -51.0, 96 },
            { -50.0, 102 },
            { -49.0, 108 },
            { -48.0, 114 },
            { -47.0, 120 },
            { -46.0, 126 },
            { -45.0, 133 },
            { -44.0, 139 },
            { -43.0, 145 },
            { -42.0, 151 },
            { -41.0, 157 },
            { -40.0, 163 },
            { -39.0, 176 },
            { -38.0, 188 },
            { -37.0, 200 },
            { -36.0, 212 },
            { -35.0, 225 },
            { -34.0, 237 },
            { -33.0, 249 },
            { -32.0, 262 },
            { -31.0, 274 },
            { -30.0, 286 },
            { -29.0, 298 },
            { -28.0, 311 },
            { -27.0, 323 },
            { -26.0, 335 },
            { -25.0, 348 },
            { -24.0, 360 },
            { -23.0, 372 },
            { -22.0, 385 },
            { -21.0, 397 },
            { -20.0, 409 },
            { -19.0, 421 },
            { -18.0, 434 },
            { -17.0, 446 },
            { -16.0, 458 },
            { -15.0, 471 },
            { -14.0, 483 },
            { -13.0, 495 },
            { -12.0, 507 },
            { -11.0, 520 },
            { -10.0, 532 },
            { -9.0, 557 },
            { -8.0, 581 },
            { -7.0, 606 },
            { -6.0, 630 },
            { -5.0, 655 },
            { -4.0, 679 },
            { -3.0, 704 },
            { -2.0, 729 },
            { -1.0, 753 },
            { 0.0, 778 },
            { 1.0, 802 },
            { 2.0, 827 },
            { 3.0, 851 },
            { 4.0, 876 },
            { 5.0, 901 },
            { 6.0, 925 },
        };

        /// <summary>
        /// Ableton Live table, complete in its initializer. Its last real entry, 6 dB at 1023, is
        /// also its top clamp, so the static constructor leaves it alone and no key lies above 6
        /// dB. The lowest mapped gain is -69 dB at position 2. Any lower gain falls between that
        /// point and the -10000 dB clamp at 0. Unity gain sits at 870, the highest unity position
        /// of all the tables, which leaves 153 positions for the 6 dB above it.
        /// </summary>
        private static readonly Dictionary<double, double> s_priroraToAbletonLiveDaw = new Dictionary<double, double>()
        {
            { -10000, 0 }, // bottom clamp for all DAW maps

            // original live values
            { -69.0,  2},
            { -68.0,  5},
            { -67.0,  8},
            { -66.0,  11},
            { -65.0,  14},
            { -64.0,  18},
            { -63.0,  21},
            { -62.0,  25},
            { -61.0,  30},
            { -60.0,  35},
            { -59.0,  41},
            { -58.0,  46},
            { -57.0,  52},
            { -56.0,  57},
            { -55.0,  63},
            { -54.0,  69},
            { -53.0,  75},
            { -52.0,  81},
            { -51.0,  87},
            { -50.0,  93},
            { -49.0,  99},
            { -48.0,  106},
            { -47.0,  112},
            { -46.0,  118},
            { -45.0,  125},
            { -44.0,  132},
            { -43.0,  139},
            { -42.0,  146},
            { -41.0,  153},
            { -40.0,  160},
            { -39.0,  168},
            { -38.0,  175},
            { -37.0,  183},
            { -36.0,  191},
            { -35.0,  199},
            { -34.0,  208},
            { -33.0,  216},
            { -32.0,  225},
            { -31.0,  234},
            { -30.0,  244},
            { -29.0,  253},
            { -28.0,  264},
            { -27.0,  274},
            { -26.0,  285},
            { -25.0,  297},
            { -24.0,  309},
            { -23.0,  322},
            { -22.0,  336},
            { -21.0,  351},
            { -20.0,  368},
            { -19.0,  387},
            { -18.0,  409},
            { -17.0,  435},
            { -16.0,  460},
            { -15.0,  486},
            { -14.0,  511},
            { -13.0,  537},
            { -12.0,  563},
            { -11.0,  588},
            { -10.0,  614},
            { -9.0,  639},
            { -8.0,  665},
            { -7.0,  691},
            { -6.0,  716},
            { -5.0,  742},
            { -4.0,  767},
            { -3.0,  793},
            { -2.0,  819},
            { -1.0,  844},
            { 0.0,  870},
            { 1.0,  895},
            { 2.0,  921},
            { 3.0,  946},
            { 4.0,  972},
            { 5.0,  998},
            { 6.0, 1023 }, //  clamp
        };

        /// <summary>
        /// Luna table. Its initializer stops at 6 dB at position 926, and the static constructor
        /// extends it to 12 dB at 1023. From -84 dB (19) to -63 dB (26), one position covers 3 dB.
        /// From -59 dB the steps widen to about 7 per dB (-59 dB is 33, -58 dB is 40). No key lies
        /// strictly between -63 and -59 dB, so a gain in that span has no exact entry.
        /// </summary>
        private static readonly Dictionary<double, double> s_priroraToLunaDaw = new Dictionary<double, double>()
        {
            { -10000, 0 }, // bottom clamp for all DAW maps

            // original Luna values
            { -85.0, 18},
            { -84.0, 19},
            { -81.0, 20},
            { -78.0, 21},
            { -75.0, 22},
            { -72.0, 23},
            { -69.0, 24},
            { -66.0, 25},
            { -63.0, 26},
            { -59.0, 33},
            { -58.0, 40},
            { -57.0, 46},
            { -56.0, 53},
            { -55.0, 60},
            { -54.0, 66},
            { -53.0, 73},
            { -52.0, 80},
            { -51.0, 86},
            { -50.0, 93},
            { -49.0, 100},
            { -48.0, 106},
            { -47.0, 113},
            { -46.0, 120},
            { -45.0, 126},
            { -44.0, 133},
            { -43.0, 140},
            { -42.0, 146},
            { -41.0, 153},
            { -40.0, 160},
            { -39.0, 168},
            { -38.0, 177},
            { -37.0, 186},
            { -36.0, 195},
            { -35.0, 204},
            { -34.0, 212},
            { -33.0, 221},
            { -32.0, 230},
            { -31.0, 239},
            { -30.0, 248},
            { -29.0, 256},
            { -28.0, 264},
            { -27.0, 272},
            { -26.0, 280},
            { -25.0, 288},
            { -24.0, 295},
            { -23.0, 303},
            { -22.0, 311},
            { -21.0, 319},
            { -20.0, 327},
            { -19.0, 342},
            { -18.0, 356},
            { -17.0, 370},
            { -16.0, 385},
            { -15.0, 399},
            { -14.0, 413},
            { -13.0, 428},
            { -12.0, 442},
            { -11.0, 456},
            { -10.0, 471},
            { -9.0, 504},
            { -8.0, 538},
            { -7.0, 572},
            { -6.0, 606},
            { -5.0, 640},
            { -4.0, 666},
            { -3.0, 692},
            { -2.0, 719},
            { -1.0, 745},
            { 0.0, 771},
            { 1.0, 797},
            { 2.0, 823},
            { 3.0, 849},
            { 4.0, 875},
            { 5.0, 901},
            { 6.0, 926},
        };

        /// <summary>
        /// Pyramix can be scaled to go much higher in value. We map the
        /// standard values here and extend them up to 12 db in the static constructor.
        /// </summary>
        private static readonly Dictionary<double, double> s_priroraToPyramixDaw = new Dictionary<double, double>()
        {
            { -10000, 0 }, // bottom clamp for all DAW maps

            // original pyramix values
            { -142.0, 1},
            { -140.0, 2},
            { -139.0, 3},
            { -137.0, 4},
            { -135.0, 5},
            { -133.0, 6},
            { -132.0, 7},
            { -130.0, 8},
            { -128.0, 9},
            { -126.0, 10},
            { -125.0, 11},
            { -123.0, 12},
            { -121.0, 13},
            { -119.0, 14},
            { -118.0, 15},
            { -116.0, 16},
            { -114.0, 17},
            { -112.0, 18},
            { -111.0, 19},
            { -109.0, 20},
            { -107.0, 21},
            { -105.0, 22},
            { -104.0, 23},
            { -102.0, 24},
            { -100.0, 25},
            { -98.0, 26},
            { -96.0, 27},
            { -95.0, 28},
            { -93.0, 29},
            { -91.0, 30},
            { -89.0, 31},
            { -88.0, 32},
            { -86.0, 33},
            { -84.0, 34},
            { -82.0, 35},
            { -81.0, 36},
            { -79.0, 37},
            { -77.0, 38},
            { -75.0, 39},
            { -74.0, 40},
            { -72.0, 41},
            { -70.0, 42},
            { -68.0, 43},
            { -67.0, 44},
            { -65.0, 45},
            { -63.0, 46},
            { -61.0, 47},
            { -60.0, 48},
            { -59.0, 54},
            { -58.0, 60},
            { -57.0, 67},
            { -56.0, 73},
            { -55.0, 80},
            { -54.0, 86},
            { -53.0, 92},
            { -52.0, 99},
            { -51.0, 105},
            { -50.0, 112},
            { -49.0, 118},
            { -48.0, 124},
            { -47.0, 131},
            { -46.0, 137},
            { -45.0, 144},
            { -44.0, 150},
            { -43.0, 156},
            { -42.0, 163},
            { -41.0, 169},
            { -40.0, 176},
            { -39.0, 188},
            { -38.0, 201},
            { -37.0, 213},
            { -36.0, 226},
            { -35.0, 238},
            { -34.0, 251},
            { -33.0, 263},
            { -32.0, 276},
            { -31.0, 288},
            { -30.0, 301},
            { -29.0, 313},
            { -28.0, 326},
            { -27.0, 338},
            { -26.0, 351},
            { -25.0, 364},
            { -24.0, 376},
            { -23.0, 389},
            { -22.0, 401},
            { -21.0, 414},
            { -20.0, 426},
            { -19.0, 439},
            { -18.0, 451},
            { -17.0, 464},
            { -16.0, 476},
            { -15.0, 489},
            { -14.0, 501},
            { -13.0, 514},
            { -12.0, 526},
            { -11.0, 539},
            { -10.0, 552},
            { -9.0, 576},
            { -8.0, 601},
            { -7.0, 626},
            { -6.0, 651},
            { -5.0, 676},
            { -4.0, 700},
            { -3.0, 725},
            { -2.0, 750},
            { -1.0, 775},
            { 0.0, 800},
            { 1.0, 825},
            { 2.0, 851},
            { 3.0, 876},
            { 4.0, 902},
            { 5.0, 928},
            { 6.0, 941 },
        };

        /// <summary>
        /// Empirically-adjusted fader positions for Mixbus.
        /// </summary>
        private static readonly Dictionary<double, double> s_priroraToMixbusDaw = new Dictionary<double, double>()
        {
            { -10000, 0 }, // bottom clamp for all DAW maps

            // original mixbus values
            { -109.0, 1},
            { -101.0, 2},
            { -96.0, 3},
            { -93.0, 4},
            { -90.0, 5},
            { -88.0, 6},
            { -86.0, 7},
            { -84.0, 8},
            { -82.0, 9},
            { -81.0, 10},
            { -79.0, 11},
            { -78.0, 12},
            { -77.0, 13},
            { -76.0, 14},
            { -75.0, 15},
            { -74.0, 16},
            { -73.0, 17},
            { -72.0, 18},
            { -71.0, 20},
            { -70.0, 21},
            { -69.0, 23},
            { -68.0, 24},
            { -67.0, 26},
            { -66.0, 27},
            { -65.0, 29},
            { -64.0, 31},
            { -63.0, 33},
            { -62.0, 35},
            { -61.0, 38},
            { -60.0, 40},
            { -59.0, 42},
            { -58.0, 45},
            { -57.0, 48},
            { -56.0, 51},
            { -55.0, 54},
            { -54.0, 57},
            { -53.0, 61},
            { -52.0, 64},
            { -51.0, 68},
            { -50.0, 72},
            { -49.0, 76},
            { -48.0, 80},
            { -47.0, 85},
            { -46.0, 90},
            { -45.0, 95},
            { -44.0, 100},
            { -43.0, 106},
            { -42.0, 111},
            { -41.0, 118},
            { -40.0, 124},
            { -39.0, 131},
            { -38.0, 138},
            { -37.0, 145},
            { -36.0, 153},
            { -35.0, 161},
            { -34.0, 169},
            { -33.0, 178},
            { -32.0, 187},
            { -31.0, 196},
            { -30.0, 206},
            { -29.0, 217},
            { -28.0, 227},
            { -27.0, 239},
            { -26.0, 251},
            { -25.0, 263},
            { -24.0, 276},
            { -23.0, 289},
            { -22.0, 303},
            { -21.0, 317},
            { -20.0, 333},
            { -19.0, 348},
            { -18.0, 365},
            { -17.0, 382},
            { -16.0, 400},
            { -15.0, 418},
            { -14.0, 437},
            { -13.0, 457},
            { -12.0, 478},
            { -11.0, 500},
            { -10.0, 522},
            { -9.0, 545},
            { -8.0, 570},
            { -7.0, 595},
            { -6.0, 621},
            { -5.0, 648},
            { -4.0, 676},
            { -3.0, 706},
            { -2.0, 736},
            { -1.0, 767},
            { 0.0, 800},
            { 1.0, 834},
            { 2.0, 869},
            { 3.0, 905},
            { 4.0, 943},
            { 5.0, 982},
            { 6.0, 1023 },
        };

        /// <summary>
        /// Reaper table. The initializer ends at 6 dB at position 872, and the static constructor
        /// adds 7 to 12 dB, reaching 1023 at 12 dB. It reaches down to -145 dB at position 2, the
        /// lowest key of any table apart from the shared clamp. Unity gain sits at 733, the lowest
        /// unity position of all the tables, so 290 positions lie above 0 dB once the extension is
        /// in place.
        /// </summary>
        private static readonly Dictionary<double, double> s_priroraToReaperDaw = new Dictionary<double, double>()
        {
            { -10000, 0 }, // bottom clamp for all DAW maps

            // original Reaper values
            { -145.0, 2},
            { -144.0, 3},
            { -138.0, 4},
            { -132.0, 5},
            { -128.0, 6},
            { -124.0, 7},
            { -120.0, 8},
            { -117.0, 9},
            { -114.0, 10},
            { -112.0, 11},
            { -109.0, 12},
            { -107.0, 13},
            { -105.0, 14},
            { -104.0, 15},
            { -102.0, 16},
            { -100.0, 17},
            { -99.0, 18},
            { -97.0, 19},
            { -96.0, 20},
            { -95.0, 21},
            { -94.0, 22},
            { -92.0, 23},
            { -91.0, 24},
            { -90.0, 25},
            { -89.0, 26},
            { -88.0, 27},
            { -87.0, 28},
            { -86.0, 30},
            { -85.0, 31},
            { -84.0, 32},
            { -83.0, 33},
            { -82.0, 35},
            { -81.0, 36},
            { -80.0, 37},
            { -79.0, 39},
            { -78.0, 40},
            { -77.0, 42},
            { -76.0, 44},
            { -75.0, 45},
            { -74.0, 47},
            { -73.0, 49},
            { -72.0, 51},
            { -71.0, 53},
            { -70.0, 55},
            { -69.0, 57},
            { -68.0, 59},
            { -67.0, 62},
            { -66.0, 64},
            { -65.0, 67},
            { -64.0, 69},
            { -63.0, 72},
            { -62.0, 75},
            { -61.0, 78},
            { -60.0, 81},
            { -59.0, 84},
            { -58.0, 87},
            { -57.0, 91},
            { -56.0, 94},
            { -55.0, 98},
            { -54.0, 102},
            { -53.0, 106},
            { -52.0, 110},
            { -51.0, 114},
            { -50.0, 119},
            { -49.0, 124},
            { -48.0, 128},
            { -47.0, 133},
            { -46.0, 139},
            { -45.0, 144},
            { -44.0, 150},
            { -43.0, 156},
            { -42.0, 162},
            { -41.0, 168},
            { -40.0, 175},
            { -39.0, 181},
            { -38.0, 188},
            { -37.0, 196},
            { -36.0, 203},
            { -35.0, 211},
            { -34.0, 220},
            { -33.0, 228},
            { -32.0, 237},
            { -31.0, 246},
            { -30.0, 256},
            { -29.0, 265},
            { -28.0, 276},
            { -27.0, 286},
            { -26.0, 297},
            { -25.0, 309},
            { -24.0, 320},
            { -23.0, 332},
            { -22.0, 345},
            { -21.0, 358},
            { -20.0, 371},
            { -19.0, 385},
            { -18.0, 400},
            { -17.0, 414},
            { -16.0, 430},
            { -15.0, 445},
            { -14.0, 461},
            { -13.0, 478},
            { -12.0, 495},
            { -11.0, 513},
            { -10.0, 530},
            { -9.0, 549},
            { -8.0, 568},
            { -7.0, 587},
            { -6.0, 607},
            { -5.0, 627},
            { -4.0, 647},
            { -3.0, 668},
            { -2.0, 689},
            { -1.0, 711},
            { 0.0, 733},
            { 1.0, 755},
            { 2.0, 778},
            { 3.0, 801},
            { 4.0, 824},
            { 5.0, 848},
            { 6.0, 872},
        };

        /// <summary>
        /// Cubase/Nuendo 12 table, where the number in parentheses after each entry repeats that
        /// entry's fader position. The initializer stops at 6 dB at 948, and the static constructor
        /// adds 7 to 10 dB, ending at 10 dB at 1023. That top is lower than the 12 dB top of the
        /// Cubase/Nuendo 6 table. Some positions have no entry: 20 lies between -78 dB (19) and -77
        /// dB (21), and 26 between -73 dB (25) and -72 dB (27).
        /// </summary>
        private static readonly Dictionary<double, double> s_priroraToCubaseNuendoTwelveDaw = new Dictionary<double, double>()
        {
            { -10000, 0 }, // bottom clamp for all DAW maps

            // receiving daw values
            { -108.0, 1},  // (received 1)
            { -99.0, 2},  // (2)
            { -97.0, 3},  // (3)
            { -95.0, 4},  // (4)
            { -93.0, 5},  // (5)
            { -92.0, 6},  // (6)
            { -91.0, 7},  // (7)
            { -90.0, 8},  // (8)
            { -89.0, 9},  // (9)
            { -87.0, 10},  // (10)
            { -86.0, 11},  // (11)
            { -85.0, 12},  // (12)
            { -84.0, 13},  // (13)
            { -83.0, 14},  // (14)
            { -82.0, 15},  // (15)
            { -81.0, 16},  // (16)
            { -80.0, 17},  // (17)
            { -79.0, 18},  // (18)
            { -78.0, 19},  // (19)
            { -77.0, 21},  // (21)
            { -76.0, 22},  // (22)
            { -75.0, 23},  // (23)
            { -74.0, 24},  // (24)
            { -73.0, 25},  // (25)
            { -72.0, 27},  // (27)
            { -71.0, 28},  // (28)
            { -70.0, 29},  // (29)
            { -69.0, 31},  // (31)
            { -68.0, 32},  // (32)
            { -67.0, 34},  // (34)
            { -66.0, 35},  // (35)
            { -65.0, 37},  // (37)
            { -64.0, 38},  // (38)
            { -63.0, 40},  // (40)
            { -62.0, 42},  // (42)
            { -61.0, 44},  // (44)
            { -60.0, 46},  // (46)
            { -59.0, 51},  // (51)
            { -58.0, 57},  // (57)
            { -57.0, 62},  // (62)
            { -56.0, 68},  // (68)
            { -55.0, 75},  // (75)
            { -54.0, 81},  // (81)
            { -53.0, 88},  // (88)
            { -52.0, 95},  // (95)
            { -51.0, 102},  // (102)
            { -50.0, 110},  // (110)
            { -49.0, 115},  // (115)
            { -48.0, 120},  // (120)
            { -47.0, 126},  // (126)
            { -46.0, 132},  // (132)
            { -45.0, 138},  // (138)
            { -44.0, 145},  // (145)
            { -43.0, 152},  // (152)
            { -42.0, 159},  // (159)
            { -41.0, 167},  // (167)
            { -40.0, 175},  // (175)
            { -39.0, 184},  // (184)
            { -38.0, 194},  // (194)
            { -37.0, 205},  // (205)
            { -36.0, 216},  // (216)
            { -35.0, 228},  // (228)
            { -34.0, 241},  // (241)
            { -33.0, 254},  // (254)
            { -32.0, 268},  // (268)
            { -31.0, 283},  // (283)
            { -30.0, 300},  // (300)
            { -29.0, 308},  // (308)
            { -28.0, 318},  // (318)
            { -27.0, 328},  // (328)
            { -26.0, 338},  // (338)
            { -25.0, 350},  // (350)
            { -24.0, 363},  // (363)
            { -23.0, 376},  // (376)
            { -22.0, 391},  // (391)
            { -21.0, 408},  // (408)
            { -20.0, 426},  // (426)
            { -19.0, 438},  // (438)
            { -18.0, 451},  // (451)
            { -17.0, 464},  // (464)
            { -16.0, 476},  // (476)
            { -15.0, 489},  // (489)
            { -14.0, 502},  // (502)
            { -13.0, 514},  // (514)
            { -12.0, 527},  // (527)
            { -11.0, 540},  // (540)
            { -10.0, 553},  // (553)
            { -9.0, 578},  // (578)
            { -8.0, 603},  // (603)
            { -7.0, 628},  // (628)
            { -6.0, 653},  // (653)
            { -5.0, 678},  // (678)
            { -4.0, 703},  // (703)
            { -3.0, 728},  // (728)
            { -2.0, 753},  // (753)
            { -1.0, 778},  // (778)
            { 0.0, 804},  // (804)
            { 1.0, 829},  // (829)
            { 2.0, 854},  // (854)
            { 3.0, 879},  // (879)
            { 4.0, 904},  // (904)
            { 5.0, 930},  // (930)
            { 6.0, 948},  // (948)
        };

        /// <summary>
        /// Extends the maps whose DAWs go above 6 db up to their top clamp.
        /// </summary>
        static McuFaderGainMap()
        {
            // Each block compares the capped top gain with the highest step it would add.
            // GetMaxMappedFaderDB(12) returns 12, and 12 > 11, so Pyramix gets its explicit steps
            // from 7 to 12 dB. Dictionary.Add throws ArgumentException on an existing key, so none
            // of these keys may already be in the initializer, which for Pyramix ends at 6 dB. An
            // exception here becomes a type-initialization failure that every later use of the
            // class sees.
            if (GetMaxMappedFaderDB(12) > 11)
            {
                // Pyramix moves 13 to 14 positions per dB above 941 at 6 dB: 955, 968, 982, 995,
                // 1009, then 1023. That is slower than its 25 per dB between 0 dB (800) and 5 dB
                // (928).
                s_priroraToPyramixDaw.Add(7.0, 955);
                s_priroraToPyramixDaw.Add(8.0, 968);
                s_priroraToPyramixDaw.Add(9.0, 982);
                s_priroraToPyramixDaw.Add(10.0, 995);
                s_priroraToPyramixDaw.Add(11.0, 1009);
                // This is the Pyramix top clamp. The else branch would also use 1023, so either
                // way the table ends at the highest fader position.
                s_priroraToPyramixDaw.Add(12.0, 1023);
            }
            else
            {
                // Taken only if the cap falls to 11 or below; the table then gets one top entry at
                // the capped gain instead of the steps above. If the capped gain equals a key
                // already present, such as 6.0, Add throws.
                s_priroraToPyramixDaw.Add(GetMaxMappedFaderDB(12), 1023);
            }

            // Studio One passes 10 to the cap. GetMaxMappedFaderDB(10) returns 10, which is
            // greater than 9, so the four steps up to 10 dB are added. Because the argument is 10,
            // this table stops at 10 dB even with the 12 dB cap.
            if (GetMaxMappedFaderDB(10) > 9)
            {
                // These continue the 24 to 25 positions per dB of the table's top range, starting
                // from 925 at 6 dB: 950, 974, 999, then 1023 at 10 dB.
                s_priroraToStudioOneDaw.Add(7.0, 950);
                s_priroraToStudioOneDaw.Add(8.0, 974);
                s_priroraToStudioOneDaw.Add(9.0, 999);
                // With this entry, 10 dB is the Studio One top clamp, matching the generic table's
                // top of 10 dB.
                s_priroraToStudioOneDaw.Add(10.0, 1023);
            }
            else
            {
                // Reached only when the cap is 9 or below. The table then ends with one entry at
                // the capped gain, and a cap equal to an existing key such as 6 makes Add throw.
                s_priroraToStudioOneDaw.Add(GetMaxMappedFaderDB(10), 1023);
            }

            // Same test as for Pyramix. With the cap at 12 the condition holds, and Luna gets six
            // explicit steps.
            if (GetMaxMappedFaderDB(12) > 11)
            {
                // Luna moves 16 per dB above 926 at 6 dB (942, 958, 974, 990, 1006) and 17 for the
                // last step to 1023. That is gentler than its roughly 26 per dB between 0 dB (771)
                // and 6 dB.
                s_priroraToLunaDaw.Add(7.0, 942);
                s_priroraToLunaDaw.Add(8.0, 958);
                s_priroraToLunaDaw.Add(9.0, 974);
                s_priroraToLunaDaw.Add(10.0, 990);
                s_priroraToLunaDaw.Add(11.0, 1006);
                s_priroraToLunaDaw.Add(12.0, 1023);
            }
            else
            {
                // Alternative top clamp for Luna when the cap is 11 or below. The same
                // duplicate-key rule as for Pyramix applies.
                s_priroraToLunaDaw.Add(GetMaxMappedFaderDB(12), 1023);
            }

            // Reaper uses the same 12 dB argument and threshold of 11, so with the current cap it
            // gets the six steps below rather than a single clamp.
            if (GetMaxMappedFaderDB(12) > 11)
            {
                // Reaper keeps its 24 to 26 positions per dB above 6 dB: 872 to 897, 921, 946,
                // 972, 997 and 1023. This matches its spacing just below 6 dB, such as 848 to 872
                // between 5 and 6 dB.
                s_priroraToReaperDaw.Add(7.0, 897);
                s_priroraToReaperDaw.Add(8.0, 921);
                s_priroraToReaperDaw.Add(9.0, 946);
                s_priroraToReaperDaw.Add(10.0, 972);
                s_priroraToReaperDaw.Add(11.0, 997);
                s_priroraToReaperDaw.Add(12.0, 1023);
            }
            else
            {
                // Single top clamp for Reaper at the capped gain, used only when that cap is 11 or
                // below.
                s_priroraToReaperDaw.Add(GetMaxMappedFaderDB(12), 1023);
            }

            // Cubase/Nuendo 12 passes 12 to the cap but tests against 9 and adds steps only up to
            // 10 dB. With the current cap the test is 12 > 9, so the branch below runs and the
            // table tops out at 10 dB.
            if (GetMaxMappedFaderDB(12) > 9)
            {
                // Steps of 18 to 19 positions per dB continue from 948 at 6 dB: 967, 985, 1004,
                // then 1023 at 10 dB.
                s_priroraToCubaseNuendoTwelveDaw.Add(7.0, 967);
                s_priroraToCubaseNuendoTwelveDaw.Add(8.0, 985);
                s_priroraToCubaseNuendoTwelveDaw.Add(9.0, 1004);
                s_priroraToCubaseNuendoTwelveDaw.Add(10.0, 1023);
            }
            else
            {
                // Reached only when GetMaxMappedFaderDB(12) is 9 or below. GetMaxMappedFaderDB(10)
                // then returns that same cap, so the top clamp lands at the cap. A cap equal to an
                // existing key, such as 6, would make Add throw.
                s_priroraToCubaseNuendoTwelveDaw.Add(GetMaxMappedFaderDB(10), 1023);
            }
        }

        /// <summary>
        /// Gets the maximum mapped fader value, up to 12 decibels.
        /// </summary>
        /// <param name="maxDawFaderDB">The highest decibel value the DAW fader reaches.</param>
        /// <returns>The given value, limited to 12 decibels.</returns>
        private static double GetMaxMappedFaderDB(double maxDawFaderDB)
        {
            // nobody needs more than 12 db.
            return Math.Min(maxDawFaderDB, 12);
        }

        /// <summary>
        /// Gets the decibel values and matching fader positions of the generic MCU map.
        /// </summary>
        /// <param name="decibelValues">The mapped decibel values.</param>
        /// <param name="faderPositionValues">The matching fader positions.</param>
        public static void GetPriroraToGenericMcuDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            // ToList copies the keys into a new list on each call, so the caller gets a snapshot
            // that cannot change the table. For the generic map that snapshot has twelve entries,
            // from -10000 to 10.
            decibelValues = (s_priroraToGenericMcuDaw.Keys.ToList());
            // Values enumerates in the same order as Keys, so the two lists stay aligned by index.
            // A pair at a given index is one table entry, such as 0 dB with 800.
            faderPositionValues = (s_priroraToGenericMcuDaw.Values.ToList());
        }

        /// <summary>
        /// Gets the decibel values and matching fader positions of the Logic Pro map.
        /// </summary>
        /// <param name="decibelValues">The mapped decibel values.</param>
        /// <param name="faderPositionValues">The matching fader positions.</param>
        public static void GetPriroraToLogicProDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            // Both lists come from the Logic Pro table, whose 12 dB top at 1023 is already in the
            // initializer. Above 927 at 6 dB there is no pair before that top.
            decibelValues = (s_priroraToLogicProDaw.Keys.ToList());
            // Aligned with the keys by index, so for example -85 dB pairs with 9 and 0 dB with
            // 777.
            faderPositionValues = (s_priroraToLogicProDaw.Values.ToList());
        }

        /// <summary>
        /// Gets the decibel values and matching fader positions of the Studio One map.
        /// </summary>
        /// <param name="decibelValues">The mapped decibel values.</param>
        /// <param name="faderPositionValues">The matching fader positions.</param>
        public static void GetPriroraToStudioOneDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            // The static constructor has already extended this table by the time the getter runs,
            // so the Studio One lists end with 10 dB and 1023 rather than 6 dB and 925.
            decibelValues = (s_priroraToStudioOneDaw.Keys.ToList());
            // The positions mirror the key order, including the added 950, 974, 999 and 1023.
            faderPositionValues = (s_priroraToStudioOneDaw.Values.ToList());
        }

        /// <summary>
        /// Gets the decibel values and matching fader positions of the Ableton Live map.
        /// </summary>
        /// <param name="decibelValues">The mapped decibel values.</param>
        /// <param name="faderPositionValues">The matching fader positions.</param>
        public static void GetPriroraToAbletonLiveDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            // The Ableton Live lists have no extension: the last pair is 6 dB with 1023, and the
            // pair before it is 5 dB with 998.
            decibelValues = (s_priroraToAbletonLiveDaw.Keys.ToList());
            faderPositionValues = (s_priroraToAbletonLiveDaw.Values.ToList());
        }

        /// <summary>
        /// Gets the decibel values and matching fader positions of the Luna map.
        /// </summary>
        /// <param name="decibelValues">The mapped decibel values.</param>
        /// <param name="faderPositionValues">The matching fader positions.</param>
        public static void GetPriroraToLunaDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            // The Luna lists include the six constructor entries, so with the 12 dB cap the last
            // pair is 12 dB with 1023.
            decibelValues = (s_priroraToLunaDaw.Keys.ToList());
            faderPositionValues = (s_priroraToLunaDaw.Values.ToList());
        }

        /// <summary>
        /// Gets the decibel values and matching fader positions of the Pyramix map.
        /// </summary>
        /// <param name="decibelValues">The mapped decibel values.</param>
        /// <param name="faderPositionValues">The matching fader positions.</param>
        public static void GetPriroraToPyramixDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            // The Pyramix lists include 7 to 12 dB from the static constructor, so 6 dB at 941 is
            // no longer the last pair.
            decibelValues = (s_priroraToPyramixDaw.Keys.ToList());
            // The positions include 955 through 1023 for the added keys, aligned by index with
            // decibelValues.
            faderPositionValues = (s_priroraToPyramixDaw.Values.ToList());
        }

        /// <summary>
        /// Gets the decibel values and matching fader positions of the Mixbus map.
        /// </summary>
        /// <param name="decibelValues">The mapped decibel values.</param>
        /// <param name="faderPositionValues">The matching fader positions.</param>
        public static void GetPriroraToMixbusDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            // The Mixbus table is complete in its initializer, so these lists end with 6 dB at
            // 1023. Each 1 dB below that moves between 34 and 41 positions near the top, for
            // example 5 dB is 982 and 4 dB is 943.
            decibelValues = (s_priroraToMixbusDaw.Keys.ToList());
            faderPositionValues = (s_priroraToMixbusDaw.Values.ToList());
        }

        /// <summary>
        /// Gets the decibel values and matching fader positions of the Reaper map.
        /// </summary>
        /// <param name="decibelValues">The mapped decibel values.</param>
        /// <param name="faderPositionValues">The matching fader positions.</param>
        public static void GetPriroraToReaperDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            // The Reaper lists carry the constructor's 7 to 12 dB steps, so the final pair is 12
            // dB with 1023 and unity stays at 733.
            decibelValues = (s_priroraToReaperDaw.Keys.ToList());
            faderPositionValues = (s_priroraToReaperDaw.Values.ToList());
        }

        /// <summary>
        /// Gets the decibel values and matching fader positions of the Cubase/Nuendo 6 map.
        /// </summary>
        /// <param name="decibelValues">The mapped decibel values.</param>
        /// <param name="faderPositionValues">The matching fader positions.</param>
        public static void GetPriroraToCubaseNuendoSixDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            // The Cubase/Nuendo 6 lists come from a table the static constructor does not change.
            // They run from -10000 through -120 dB at 1 up to 12 dB at 1023.
            decibelValues = (s_priroraToCubaseNuendoSixDaw.Keys.ToList());
            faderPositionValues = (s_priroraToCubaseNuendoSixDaw.Values.ToList());
        }

        /// <summary>
        /// Gets the decibel values and matching fader positions of the Cubase/Nuendo 12 map.
        /// </summary>
        /// <param name="decibelValues">The mapped decibel values.</param>
        /// <param name="faderPositionValues">The matching fader positions.</param>
        public static void GetPriroraToCubaseNuendoTwelveDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            // The Cubase/Nuendo 12 lists end at 10 dB with 1023 after the constructor's extension,
            // two decibels below the top of the Cubase/Nuendo 6 lists.
            decibelValues = (s_priroraToCubaseNuendoTwelveDaw.Keys.ToList());
            // Each call copies the values afresh, so changes to one caller's list never reach
            // another caller or the table.
            faderPositionValues = (s_priroraToCubaseNuendoTwelveDaw.Values.ToList());
        }
    }
}
