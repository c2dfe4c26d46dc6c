/*
 * Defines static properties on DataRefs, each describing one simulator failure-state dataref in
 * the operationfailures tree. Each property gives a path string, a Units value of Enum, a
 * description and the shared DefaultFrequency. Every getter builds a new DataRefElement on each
 * read, so callers get independent objects, and the properties keep no state of their own. The
 * entries come in indexed runs (RGT6–7, then fir, fla, fai, sep, pmp, fuepmp and Lo). Within a
 * run, only the digit suffix and, for some runs, the stated bit count change. The descriptions say
 * each value is a bit set in which a 1 bit marks an active failure, with widths from 14 to 57
 * bits.
 */
using System;

namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        /// <summary>
        /// RGT6 uses the relMag path segment rather than relEng. Its description gives 47 flags,
        /// which is more than the 32 bits of an int, so code that decodes it as a bit set needs a
        /// 64-bit integer such as long or ulong. Because the getter uses new, two reads return
        /// distinct objects: comparing them by reference gives false, and changing one leaves later
        /// reads untouched.
        /// </summary>
        public static DataRefElement OperationFailuresRelMagRGT6 { get => new DataRefElement { DataRef = @"operationfailures/relMag/RGT6", Units = @"Enum", Description = @"What's OperationFailuresRelMagRGT6? This dataref represents 47 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        /// <summary>
        /// Same shape as RGT6 with suffix 7. The name, the path and the "What's ...?" text in the
        /// description each hold the digit separately, so changing one of them does not update the
        /// others.
        /// </summary>
        public static DataRefElement OperationFailuresRelMagRGT7 { get => new DataRefElement { DataRef = @"operationfailures/relMag/RGT7", Units = @"Enum", Description = @"What's OperationFailuresRelMagRGT7? This dataref represents 47 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }

        /// <summary>
        /// First of eight fir entries, indices 0 through 7, each stating 52 flags. By the
        /// description, a value of 5 (binary 101) has two bits set and so marks two active
        /// failures. A 52-bit field covers values below 2^52 = 4,503,599,627,370,496.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngfir0 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fir0", Units = @"Enum", Description = @"What's OperationFailuresRelEngfir0? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        /// <summary>
        /// Only the index digit changes from fir0. Units stays Enum for every entry here, even
        /// though the description treats the value as a set of bits rather than one choice.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngfir1 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fir1", Units = @"Enum", Description = @"What's OperationFailuresRelEngfir1? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfir2 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fir2", Units = @"Enum", Description = @"What's OperationFailuresRelEngfir2? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfir3 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fir3", Units = @"Enum", Description = @"What's OperationFailuresRelEngfir3? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfir4 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fir4", Units = @"Enum", Description = @"What's OperationFailuresRelEngfir4? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfir5 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fir5", Units = @"Enum", Description = @"What's OperationFailuresRelEngfir5? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfir6 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fir6", Units = @"Enum", Description = @"What's OperationFailuresRelEngfir6? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        /// <summary>
        /// Index 7 closes the fir run. The property suffix and the path's trailing digit match one
        /// to one, so fir7 reads operationfailures/relEng/fir7 and no other index.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngfir7 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fir7", Units = @"Enum", Description = @"What's OperationFailuresRelEngfir7? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }

        /// <summary>
        /// The fla run repeats the fir pattern with the same 52-flag width under relEng. Only the
        /// three letters before the index differ, so a typo there would request a different key
        /// while the property name still looks right.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngfla0 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fla0", Units = @"Enum", Description = @"What's OperationFailuresRelEngfla0? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfla1 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fla1", Units = @"Enum", Description = @"What's OperationFailuresRelEngfla1? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfla2 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fla2", Units = @"Enum", Description = @"What's OperationFailuresRelEngfla2? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfla3 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fla3", Units = @"Enum", Description = @"What's OperationFailuresRelEngfla3? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfla4 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fla4", Units = @"Enum", Description = @"What's OperationFailuresRelEngfla4? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfla5 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fla5", Units = @"Enum", Description = @"What's OperationFailuresRelEngfla5? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfla6 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fla6", Units = @"Enum", Description = @"What's OperationFailuresRelEngfla6? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        /// <summary>
        /// fla7 closes the fla run at 52 flags, matching fla0 through fla6.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngfla7 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fla7", Units = @"Enum", Description = @"What's OperationFailuresRelEngfla7? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }

        /// <summary>
        /// fai differs from fla by one letter in both the property name and the path, so the two
        /// runs are easy to mix up when editing. Each entry's name and path must keep the same
        /// letters, or a lookup by property will reach a different dataref than the name suggests.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngfai0 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fai0", Units = @"Enum", Description = @"What's OperationFailuresRelEngfai0? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfai1 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fai1", Units = @"Enum", Description = @"What's OperationFailuresRelEngfai1? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfai2 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fai2", Units = @"Enum", Description = @"What's OperationFailuresRelEngfai2? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfai3 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fai3", Units = @"Enum", Description = @"What's OperationFailuresRelEngfai3? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfai4 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fai4", Units = @"Enum", Description = @"What's OperationFailuresRelEngfai4? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfai5 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fai5", Units = @"Enum", Description = @"What's OperationFailuresRelEngfai5? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngfai6 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fai6", Units = @"Enum", Description = @"What's OperationFailuresRelEngfai6? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        /// <summary>
        /// fai7 closes the fai run. Like fir and fla, it gives all eight indices the same 52-flag
        /// width.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngfai7 { get => new DataRefElement { DataRef = @"operationfailures/relEng/fai7", Units = @"Enum", Description = @"What's OperationFailuresRelEngfai7? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }

        /// <summary>
        /// Unlike the fir, fla and fai runs, the sep run states a different width per index: 57 for
        /// sep0 and sep2, 50 for sep1, sep3, sep5 and sep7, 52 for sep4 and 49 for sep6. Decoding
        /// code needs the width of the specific index rather than one shared mask. For example, a
        /// 50-bit field tops out at 2^50 − 1 = 1,125,899,906,842,623, while a 57-bit one reaches
        /// 2^57 − 1 = 144,115,188,075,855,871.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngsep0 { get => new DataRefElement { DataRef = @"operationfailures/relEng/sep0", Units = @"Enum", Description = @"What's OperationFailuresRelEngsep0? This dataref represents 57 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        /// <summary>
        /// sep1 states 50 flags, seven fewer than sep0, so a mask sized for sep0 would reach seven
        /// bits past this field.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngsep1 { get => new DataRefElement { DataRef = @"operationfailures/relEng/sep1", Units = @"Enum", Description = @"What's OperationFailuresRelEngsep1? This dataref represents 50 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        /// <summary>
        /// sep2 matches sep0 at 57 flags, the widest value described here. 57 bits still fit in a
        /// 64-bit integer with seven bits to spare.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngsep2 { get => new DataRefElement { DataRef = @"operationfailures/relEng/sep2", Units = @"Enum", Description = @"What's OperationFailuresRelEngsep2? This dataref represents 57 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngsep3 { get => new DataRefElement { DataRef = @"operationfailures/relEng/sep3", Units = @"Enum", Description = @"What's OperationFailuresRelEngsep3? This dataref represents 50 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        /// <summary>
        /// sep4 states 52 flags, the same width as the fir, fla and fai runs, and differs from both
        /// of its neighbours in the sep run.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngsep4 { get => new DataRefElement { DataRef = @"operationfailures/relEng/sep4", Units = @"Enum", Description = @"What's OperationFailuresRelEngsep4? This dataref represents 52 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngsep5 { get => new DataRefElement { DataRef = @"operationfailures/relEng/sep5", Units = @"Enum", Description = @"What's OperationFailuresRelEngsep5? This dataref represents 50 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        /// <summary>
        /// sep6 is the narrowest in its run at 49 flags, one fewer than its neighbours sep5 and
        /// sep7.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngsep6 { get => new DataRefElement { DataRef = @"operationfailures/relEng/sep6", Units = @"Enum", Description = @"What's OperationFailuresRelEngsep6? This dataref represents 49 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngsep7 { get => new DataRefElement { DataRef = @"operationfailures/relEng/sep7", Units = @"Enum", Description = @"What's OperationFailuresRelEngsep7? This dataref represents 50 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }

        /// <summary>
        /// The pmp run sits under relFue and states 14 flags, the narrowest width here. A 14-bit
        /// field spans 0 to 16,383, so it fits in a 16-bit integer.
        /// </summary>
        public static DataRefElement OperationFailuresRelFuepmp0 { get => new DataRefElement { DataRef = @"operationfailures/relFue/pmp0", Units = @"Enum", Description = @"What's OperationFailuresRelFuepmp0? This dataref represents 14 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelFuepmp1 { get => new DataRefElement { DataRef = @"operationfailures/relFue/pmp1", Units = @"Enum", Description = @"What's OperationFailuresRelFuepmp1? This dataref represents 14 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelFuepmp2 { get => new DataRefElement { DataRef = @"operationfailures/relFue/pmp2", Units = @"Enum", Description = @"What's OperationFailuresRelFuepmp2? This dataref represents 14 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelFuepmp3 { get => new DataRefElement { DataRef = @"operationfailures/relFue/pmp3", Units = @"Enum", Description = @"What's OperationFailuresRelFuepmp3? This dataref represents 14 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelFuepmp4 { get => new DataRefElement { DataRef = @"operationfailures/relFue/pmp4", Units = @"Enum", Description = @"What's OperationFailuresRelFuepmp4? This dataref represents 14 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelFuepmp5 { get => new DataRefElement { DataRef = @"operationfailures/relFue/pmp5", Units = @"Enum", Description = @"What's OperationFailuresRelFuepmp5? This dataref represents 14 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelFuepmp6 { get => new DataRefElement { DataRef = @"operationfailures/relFue/pmp6", Units = @"Enum", Description = @"What's OperationFailuresRelFuepmp6? This dataref represents 14 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        /// <summary>
        /// pmp7 ends the pmp run. Every entry from pmp0 to pmp7 states the same 14-flag width, so
        /// one width value serves the whole run.
        /// </summary>
        public static DataRefElement OperationFailuresRelFuepmp7 { get => new DataRefElement { DataRef = @"operationfailures/relFue/pmp7", Units = @"Enum", Description = @"What's OperationFailuresRelFuepmp7? This dataref represents 14 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }

        /// <summary>
        /// These fuepmp entries are separate datarefs under relEle, distinct from the relFue/pmp
        /// entries above, and state 26 flags each. A 26-bit field spans 0 to 67,108,863. The
        /// property name capitalizes Fuepmp while the path keeps fuepmp in lower case, so the path
        /// has to be stated literally rather than derived from the name.
        /// </summary>
        public static DataRefElement OperationFailuresRelEleFuepmp0 { get => new DataRefElement { DataRef = @"operationfailures/relEle/fuepmp0", Units = @"Enum", Description = @"What's OperationFailuresRelEleFuepmp0? This dataref represents 26 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEleFuepmp1 { get => new DataRefElement { DataRef = @"operationfailures/relEle/fuepmp1", Units = @"Enum", Description = @"What's OperationFailuresRelEleFuepmp1? This dataref represents 26 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEleFuepmp2 { get => new DataRefElement { DataRef = @"operationfailures/relEle/fuepmp2", Units = @"Enum", Description = @"What's OperationFailuresRelEleFuepmp2? This dataref represents 26 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEleFuepmp3 { get => new DataRefElement { DataRef = @"operationfailures/relEle/fuepmp3", Units = @"Enum", Description = @"What's OperationFailuresRelEleFuepmp3? This dataref represents 26 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEleFuepmp4 { get => new DataRefElement { DataRef = @"operationfailures/relEle/fuepmp4", Units = @"Enum", Description = @"What's OperationFailuresRelEleFuepmp4? This dataref represents 26 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEleFuepmp5 { get => new DataRefElement { DataRef = @"operationfailures/relEle/fuepmp5", Units = @"Enum", Description = @"What's OperationFailuresRelEleFuepmp5? This dataref represents 26 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEleFuepmp6 { get => new DataRefElement { DataRef = @"operationfailures/relEle/fuepmp6", Units = @"Enum", Description = @"What's OperationFailuresRelEleFuepmp6? This dataref represents 26 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        /// <summary>
        /// fuepmp7 ends its run at 26 flags, the same width as fuepmp0 through fuepmp6.
        /// </summary>
        public static DataRefElement OperationFailuresRelEleFuepmp7 { get => new DataRefElement { DataRef = @"operationfailures/relEle/fuepmp7", Units = @"Enum", Description = @"What's OperationFailuresRelEleFuepmp7? This dataref represents 26 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }

        /// <summary>
        /// The Lo run under relEng covers indices 0 through 5. Its widths alternate for the first
        /// four (51 for Lo0 and Lo2, 54 for Lo1 and Lo3), then come 53 for Lo4 and 55 for Lo5.
        /// Unlike the lower-case fir, fla, fai and sep segments, Lo keeps a capital L in both the
        /// property name and the path.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngLo0 { get => new DataRefElement { DataRef = @"operationfailures/relEng/Lo0", Units = @"Enum", Description = @"What's OperationFailuresRelEngLo0? This dataref represents 51 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        /// <summary>
        /// Lo1 states 54 flags, three more than Lo0, so a mask sized for Lo0 would leave out Lo1's
        /// top three flags.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngLo1 { get => new DataRefElement { DataRef = @"operationfailures/relEng/Lo1", Units = @"Enum", Description = @"What's OperationFailuresRelEngLo1? This dataref represents 54 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngLo2 { get => new DataRefElement { DataRef = @"operationfailures/relEng/Lo2", Units = @"Enum", Description = @"What's OperationFailuresRelEngLo2? This dataref represents 51 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        /// <summary>
        /// Lo3 repeats Lo1's 54 flags, keeping the 51, 54, 51, 54 pattern across the first four Lo
        /// indices.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngLo3 { get => new DataRefElement { DataRef = @"operationfailures/relEng/Lo3", Units = @"Enum", Description = @"What's OperationFailuresRelEngLo3? This dataref represents 54 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        public static DataRefElement OperationFailuresRelEngLo4 { get => new DataRefElement { DataRef = @"operationfailures/relEng/Lo4", Units = @"Enum", Description = @"What's OperationFailuresRelEngLo4? This dataref represents 53 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
        /// <summary>
        /// Lo5, at 55 flags, is the widest of the Lo run. Like every entry here it reuses
        /// DefaultFrequency, so changing that shared value changes the Frequency carried by all of
        /// these elements at once.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngLo5 { get => new DataRefElement { DataRef = @"operationfailures/relEng/Lo5", Units = @"Enum", Description = @"What's OperationFailuresRelEngLo5? This dataref represents 55 bits of data, each one representing a different failure. If the Nth bit is 1, the Nth failure is active.", Frequency = DefaultFrequency }; }
    }
}
