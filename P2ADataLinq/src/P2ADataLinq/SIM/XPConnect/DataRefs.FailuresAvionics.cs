/*
 * Defines part of the partial DataRefs class: read-only static properties, each describing one
 * simulator failure-setting dataref by its path, unit, description text and polling frequency.
 * Each property has an expression body, so every read builds a fresh DataRefElement with an object
 * initializer instead of returning one shared instance. Every entry here uses the unit "enum" and
 * takes its Frequency from DefaultFrequency, a member of the same class, so changing that one
 * value changes the rate of every entry at once. The returned elements only carry data, so this
 * file keeps no state and needs no particular order of calls.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        /// <summary>
        /// The property name is built from the path after sim/, in Pascal case, with the index kept
        /// as the suffix, so rel_EPR_ind1 becomes RelEPRind1. Because of the =&gt; body, two reads
        /// give two distinct objects. Compare elements by their DataRef string, not by reference.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelEPRind1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_EPR_ind1",
                Units = "enum",
                Description = "rel_EPR_ind1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Most entries come in ind0/ind1 pairs that differ only in the trailing digit. When adding
        /// or editing one, change that digit in the name, the DataRef and the Description together,
        /// or the property will point at the other index.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelCHTInd0 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_CHT_ind0",
                Units = "enum",
                Description = "rel_CHT_ind0 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// A caller that edits the returned object, for example by raising Frequency, changes only
        /// its own copy. The next read of this property again carries DefaultFrequency and the
        /// original path.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelCHTInd1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_CHT_ind1",
                Units = "enum",
                Description = "rel_CHT_ind1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Casing follows the path segment. rel_ITT_ind0 gives RelITTind0 with a lower-case "ind",
        /// while the CHT pair above uses "Ind". Code that looks these up by property name must use
        /// the exact spelling.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelITTind0 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_ITT_ind0",
                Units = "enum",
                Description = "rel_ITT_ind0 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Pairs with OperationFailuresRelITTind0. The two initializers differ only in the final
        /// digit of DataRef and Description.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelITTind1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_ITT_ind1",
                Units = "enum",
                Description = "rel_ITT_ind1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// The Description begins with the path's last segment verbatim, followed by a fixed
        /// suffix. Keep the two in step when editing the path, so the text shown for the element
        /// names the right dataref.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelEGTInd0 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_EGT_ind0",
                Units = "enum",
                Description = "rel_EGT_ind0 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// The initializer runs inside the getter, so DefaultFrequency is evaluated on each read
        /// rather than once when the class loads.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelEGTInd1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_EGT_ind1",
                Units = "enum",
                Description = "rel_EGT_ind1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// The name keeps the path's upper-case FF and turns _ind0 into Ind0.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelFFInd0 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_FF_ind0",
                Units = "enum",
                Description = "rel_FF_ind0 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Second of the FF pair. Ind1 in the name corresponds to the path segment rel_FF_ind1.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelFFInd1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_FF_ind1",
                Units = "enum",
                Description = "rel_FF_ind1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Lower-case path words such as fp get only their first letter capitalised, giving
        /// RelFpInd0. This differs from the all-caps FF pair above, even though the path pattern is
        /// the same.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelFpInd0 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_fp_ind0",
                Units = "enum",
                Description = "rel_fp_ind0 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Each read allocates a new object, so reading these properties inside a loop creates one
        /// allocation per pass. Store the result in a local when it is reused.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelFpInd1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_fp_ind1",
                Units = "enum",
                Description = "rel_fp_ind1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Only the DataRef string identifies the dataref to the simulator. A typo in that string
        /// still compiles, so the path must be checked by hand against the name.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelOilpInd0 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_oilp_ind0",
                Units = "enum",
                Description = "rel_oilp_ind0 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Second of the oilp pair, matching rel_oilp_ind1.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelOilpInd1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_oilp_ind1",
                Units = "enum",
                Description = "rel_oilp_ind1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// oilt becomes Oilt in the name, following the same first-letter rule as Oilp and Fp.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelOiltInd0 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_oilt_ind0",
                Units = "enum",
                Description = "rel_oilt_ind0 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// This declaration puts the name on the same line as the type, unlike its neighbours. The
        /// layout has no effect, and the getter behaves like every other entry.
        /// </summary>
        public static DataRefElement OperationFailuresRelOiltInd1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_oilt_ind1",
                Units = "enum",
                Description = "rel_oilt_ind1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// From here the paths carry a device prefix. The digit in gps1 is part of the word, not an
        /// _ind suffix, so the name ends in Gps1 with no "Ind".
        /// </summary>
        public static DataRefElement
            OperationFailuresRelG430Gps1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_G430_gps1",
                Units = "enum",
                Description = "rel_G430_gps1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Same shape as the gps1 entry, with only the trailing digit changed in all three places.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelG430Gps2 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_G430_gps2",
                Units = "enum",
                Description = "rel_G430_gps2 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// An underscore inside the segment splits it into words: rad1_tune gives Rad1Tune.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelG430Rad1Tune =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_G430_rad1_tune",
                Units = "enum",
                Description = "rel_G430_rad1_tune failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Counterpart of Rad1Tune, with rad2 in both the path and the description.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelG430Rad2Tune =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_G430_rad2_tune",
                Units = "enum",
                Description = "rel_G430_rad2_tune failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// A leading g_ in the path becomes a lone G in the name, so rel_g_gia1 yields RelGGia1.
        /// Every entry from here through OperationFailuresRelGPfd2, except
        /// OperationFailuresRelAdcComp, has that g_ prefix.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGGia1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_gia1",
                Units = "enum",
                Description = "rel_g_gia1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Second of the gia pair, differing from gia1 only by its digit.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGGia2 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_gia2",
                Units = "enum",
                Description = "rel_g_gia2 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// gea carries no digit, so this entry stands alone rather than forming a 1/2 pair.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGGea =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_gea",
                Units = "enum",
                Description = "rel_g_gea failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// This path has no g_ prefix, so the name has no extra G even though it sits among the g_
        /// entries. Selecting entries by a "RelG" name pattern would skip it.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelAdcComp =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_adc_comp",
                Units = "enum",
                Description = "rel_adc_comp failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// arthorz is capitalised only at the start, giving Arthorz rather than separate words.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGArthorz =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_arthorz",
                Units = "enum",
                Description = "rel_g_arthorz failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Follows the g_ rule: rel_g_asi gives RelGAsi.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGAsi =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_asi",
                Units = "enum",
                Description = "rel_g_asi failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Follows the g_ rule: rel_g_alt gives RelGAlt.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGAlt =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_alt",
                Units = "enum",
                Description = "rel_g_alt failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// magmtr is kept as one word, Magmtr, because the path has no underscore inside it.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGMagmtr =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_magmtr",
                Units = "enum",
                Description = "rel_g_magmtr failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Follows the g_ rule with a single lower-case word, giving RelGVvi.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGVvi =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_vvi",
                Units = "enum",
                Description = "rel_g_vvi failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// First of the navrad pair. The digit is part of the word, as with gps1 and gia1.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGNavrad1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_navrad1",
                Units = "enum",
                Description = "rel_g_navrad1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Second of the navrad pair, with navrad2 in the path and the description.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGNavrad2 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_navrad2",
                Units = "enum",
                Description = "rel_g_navrad2 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// First of the comrad pair, built the same way as the navrad entries above.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGComrad1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_comrad1",
                Units = "enum",
                Description = "rel_g_comrad1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Second of the comrad pair, differing from comrad1 only in its digit.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGComrad2 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_comrad2",
                Units = "enum",
                Description = "rel_g_comrad2 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// xpndr has no digit and no pair, so this entry stands on its own.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGXpndr =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_xpndr",
                Units = "enum",
                Description = "rel_g_xpndr failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// gen1 and gen2 follow the same digit-in-word rule, giving Gen1 and Gen2.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGGen1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_gen1",
                Units = "enum",
                Description = "rel_g_gen1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Second of the gen pair.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGGen2 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_gen2",
                Units = "enum",
                Description = "rel_g_gen2 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// bat1 and bat2 form a pair named Bat1 and Bat2.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGBat1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_bat1",
                Units = "enum",
                Description = "rel_g_bat1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Second of the bat pair.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGBat2 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_bat2",
                Units = "enum",
                Description = "rel_g_bat2 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// bus1 and bus2 form a pair named Bus1 and Bus2.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGBus1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_bus1",
                Units = "enum",
                Description = "rel_g_bus1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Second of the bus pair.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGBus2 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_bus2",
                Units = "enum",
                Description = "rel_g_bus2 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// mfd carries no digit, so the name ends in Mfd alone.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGMfd =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_mfd",
                Units = "enum",
                Description = "rel_g_mfd failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// This path ends in pfd with no digit, while the next entry ends in pfd2. The two are
        /// distinguished only by that trailing 2, not by a 1/2 spelling.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGPfd =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_pfd",
                Units = "enum",
                Description = "rel_g_pfd failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Last of the g_ entries. Its name keeps the path's trailing 2 as Pfd2.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelGPfd2 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_g_pfd2",
                Units = "enum",
                Description = "rel_g_pfd2 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// The mag group has mag_lft0 through mag_lft7 (eight entries, LFT0 to LFT7), followed by
        /// mag_rgt0 through mag_rgt5 (six entries). Here lft is written as upper-case LFT in the
        /// name, not capitalised only at the start.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelMagLFT0 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_mag_lft0",
                Units = "enum",
                Description = "rel_mag_lft0 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Index 1 of the LFT series. The digit sits directly after lft in the path, with no _ind
        /// separator.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelMagLFT1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_mag_lft1",
                Units = "enum",
                Description = "rel_mag_lft1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Index 2 of the LFT series.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelMagLFT2 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_mag_lft2",
                Units = "enum",
                Description = "rel_mag_lft2 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Index 3 of the LFT series. Only the digit differs from its neighbours.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelMagLFT3 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_mag_lft3",
                Units = "enum",
                Description = "rel_mag_lft3 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Index 4 of the LFT series.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelMagLFT4 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_mag_lft4",
                Units = "enum",
                Description = "rel_mag_lft4 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Index 5 of the LFT series.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelMagLFT5 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_mag_lft5",
                Units = "enum",
                Description = "rel_mag_lft5 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Index 6 of the LFT series.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelMagLFT6 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_mag_lft6",
                Units = "enum",
                Description = "rel_mag_lft6 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Index 7, the highest LFT index in this file. The RGT series that follows stops at 5.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelMagLFT7 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_mag_lft7",
                Units = "enum",
                Description = "rel_mag_lft7 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Start of the RGT series. rgt is upper-cased as RGT, matching the LFT naming.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelMagRGT0 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_mag_rgt0",
                Units = "enum",
                Description = "rel_mag_rgt0 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Index 1 of the RGT series.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelMagRGT1 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_mag_rgt1",
                Units = "enum",
                Description = "rel_mag_rgt1 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Index 2 of the RGT series.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelMagRGT2 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_mag_rgt2",
                Units = "enum",
                Description = "rel_mag_rgt2 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Index 3 of the RGT series.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelMagRGT3 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_mag_rgt3",
                Units = "enum",
                Description = "rel_mag_rgt3 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Index 4 of the RGT series.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelMagRGT4 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_mag_rgt4",
                Units = "enum",
                Description = "rel_mag_rgt4 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Index 5, the last entry here. A further index would repeat this initializer with the
        /// digit changed in the name, the DataRef and the Description.
        /// </summary>
        public static DataRefElement
            OperationFailuresRelMagRGT5 =>
            new DataRefElement
            {
                DataRef = "sim/operation/failures/rel_mag_rgt5",
                Units = "enum",
                Description = "rel_mag_rgt5 failure setting (1 failure,0 normal)",
                Frequency = DefaultFrequency
            };
    }
}
