/*
 * Packs a directory of PNG images into one data file plus a serialized index, and reads single
 * images back by tooth, paint type and surface flags. WriteAllData sorts the file names with
 * KeyComparer and turns each name into an index key through PopulateKeyStruct. It writes each
 * image's bytes into a fixed-size record chosen by file length, then serializes a Hashtable from
 * key to offset and size. ReadData reverses this: PopulateReadKey deserializes that Hashtable,
 * builds the same key form, and returns the offset and size the record reader needs. The code
 * tables and temporary-file list are static and are set inside Instance before the singleton is
 * published.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using Rallato.Common;
using Rallato.Common.Mouth;
using Rallato.Shared.Nondb.PaintType.Utility;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Serialization.Formatters.Binary;

namespace Rallato.Shared.Nondb.PaintType
{
	/// <summary>
	/// Besides PNGchars, every field is static, so all callers of Instance share the same code
	/// tables and temporary-file list.
	/// </summary>
	public class PaintTypeUtility
	{
        #region public - PaintTypeUtility Members

        /// <summary>
        /// Assigned last inside the lock. Because the field is volatile, a thread that reads a
        /// non-null value also sees the code tables and list assigned just before it.
        /// </summary>
        private static volatile PaintTypeUtility	m_instance;

        /// <summary>
        /// Gets the PaintTypeUtility instance
        /// the qualifier "lock" was added for having a threadsafe singleton implementation
        /// the qualifier "volatile" was added for the same reason, and a more marginal one: to memorize the 
        /// instanciation value each time it's done so that the compiler does not try to optimize out the reading of this value.
        /// NB is it actually necessary to put the m_instance == null twice? Yes because the singleton
        /// could have been instantiated since the last call
        /// </summary>

        public static PaintTypeUtility Instance
        {
            get
            {
                // This unlocked test is the fast path on every call after the first; it only reads
                // the volatile field.
                if (m_instance == null)
                {
                    // m_syncroot is private and is locked only here, so no outside code can hold
                    // this lock and stall creation.
                    lock (m_syncroot)
                    {
                        // Tested again under the lock, because another thread may have finished
                        // creating the instance while this one waited.
                        if (m_instance == null)
                        {// if no instance loaded previously
                            // The shared tables are filled before m_instance is set, so no caller
                            // can get the instance while m_mCodes, m_tCodes, m_pCodes or the list
                            // are still null.
                            PaintTypeUtility.m_mCodes = MODCodes.Instance;
                            PaintTypeUtility.m_tCodes = TeethCodes.Instance;
                            PaintTypeUtility.m_pCodes = PaintTypeCodes.Instance;
                            // Created once per process; AddBitmap fills it and RemoveTempFiles
                            // walks it.
                            PaintTypeUtility.m_temporaryBitmaps = new ArrayList();
                            // Built only after the statics above; the instance itself carries
                            // nothing but the PNGchars array.
                            m_instance = new PaintTypeUtility();
                        }
                    }
                }

                // Every call after the first returns the same object.
                return m_instance;
            }
        }

        /// <summary>
        /// The static initializer runs before the getter can use the field, so the lock object
        /// exists on the first call.
        /// </summary>
        private static object m_syncroot = new object();

        /// <summary>
        /// Assigned together with m_tCodes and m_pCodes when the singleton is first created.
        /// </summary>
        public static volatile MODCodes m_mCodes;

        /// <summary>
        /// Turns ERallatoToothNumber entries into the tooth codes stored in IndexKey.teethno. The
        /// writer and the reader both go through it, which is what lets their keys match.
        /// </summary>
        public static volatile TeethCodes m_tCodes;

        /// <summary>
        /// Turns EPaintType entries into the codes stored in IndexKey.painttype, on both the write
        /// side and the read side.
        /// </summary>
        public static volatile PaintTypeCodes m_pCodes;

        /// <summary>
        /// Natural-order comparer for file names: runs of digits compare by numeric value and
        /// letters compare without case, so "A2" sorts before "A10". WriteAllData sorts with it,
        /// and that order fixes each record's count and offset in the data file.
        /// </summary>
        internal class KeyComparer : IComparer
        {
            #region IComparer Members

            /// <summary>
            /// Order of precedence: null sorts first, then the empty string, then a string whose
            /// first char is neither a letter nor a digit. After that, both strings are walked with
            /// separate indexes, one char or one digit run at a time.
            /// </summary>
            public int Compare(object ps1, object ps2)
            {
                // The casts throw InvalidCastException for any argument that is neither null nor a
                // string.
                string s1 = (string)ps1;
                string s2 = (string)ps2;
                // Two nulls are equal; null sorts before any string, including the empty one.
                if (s1 == null && s2 == null)
                    return 0;
                if (s1 == null)
                    return -1;
                if (s2 == null)
                    return 1;

                // An empty string sorts before any non-empty one; this check also makes the reads
                // at index 0 below safe.
                if (s1.Equals(String.Empty) && s2.Equals(String.Empty))
                    return 0;
                if (s1.Equals(String.Empty))
                    return -1;
                if (s2.Equals(String.Empty))
                    return 1;

                // Only the first char decides here: "_x" sorts before both "a" and "1".
                bool letterOrDigit1 = Char.IsLetterOrDigit(s1, 0);
                bool letterOrDigit2 = Char.IsLetterOrDigit(s2, 0);
                // A string starting with a letter or digit sorts after one that does not.
                if (letterOrDigit1 && !letterOrDigit2)
                    return 1;
                if (!letterOrDigit1 & letterOrDigit2)
                    return -1;

                // i1 and i2 move in step except inside a digit run, where CompareNum moves each to
                // the last digit of its own run, so runs of different lengths stay aligned
                // afterwards.
                int i1 = 0, i2 = 0;
                int result;
                do
                {
                    // Char.IsDigit with an index reads s1[i1]; the end-of-string checks at the
                    // bottom of the loop keep i1 and i2 in range for the next pass.
                    bool isDigit1 = Char.IsDigit(s1, i1);
                    bool isDigit2 = Char.IsDigit(s2, i2);

                    if (!isDigit1 && !isDigit2)
                    {
                        bool isLetter1 = Char.IsLetter(s1, i1);
                        bool isLetter2 = Char.IsLetter(s2, i2);

                        // Two letters compare case-insensitively; two non-letter, non-digit chars
                        // compare by their UTF-16 value.
                        if ((isLetter1 && isLetter2) || (!isLetter1 && !isLetter2))
                        {
                            if (isLetter1 && isLetter2)
                            {
                                // Char.ToLower uses the current culture; 'b' against 'B' gives 0
                                // and the walk goes on.
                                result = Char.ToLower(s1[i1]).CompareTo(Char.ToLower(s2[i2]));
                            }
                            else
                            {
                                // Compared by char value, so ',' sorts before '-' and '-' before
                                // '_'.
                                result = s1[i1].CompareTo(s2[i2]);
                            }

                            if (result != 0)
                                return result;
                        }
                        else if ((!isLetter1) && (isLetter2))
                        {
                            // A non-letter, non-digit char sorts before a letter at the same
                            // position, matching the rule for the first char.
                            return -1;
                        }
                        else if ((isLetter1) && (!isLetter2))
                        {
                            // A letter sorts after a non-letter, non-digit char at the same
                            // position.
                            return 1;
                        }
                    }
                    else if (isDigit1 && isDigit2)
                    {
                        // Both positions start a digit run. CompareNum returns their numeric order
                        // and leaves i1 and i2 on each run's last digit, so the increments below
                        // step past the whole run.
                        result = CompareNum(s1, ref i1, s2, ref i2);
                        if (result != 0)
                            return result;
                    }
                    else if (isDigit1)
                    {
                        // A digit sorts before a non-digit char at the same position: "A1" comes
                        // before "AB", and "A1" before "A_".
                        return -1;
                    }
                    else if (isDigit2)
                    {
                        return 1;
                    }

                    i1++;
                    i2++;

                    // Running off both ends together means every step matched, so the strings are
                    // equal. Otherwise the shorter string sorts first: "AB" before "ABC".
                    if (i1 >= s1.Length && i2 >= s2.Length)
                    {
                        return 0; //Equal
                    }
                    else if (i1 >= s1.Length)
                    {
                        return -1; //Shorter String (first)
                    }
                    else if (i2 >= s2.Length)
                    {
                        // Leaves the loop to return 1, because s2 ended while s1 still has chars.
                        break; //Shorter String (second) 
                    }
                }
                while (true);

                return 1;
            }

            /// <summary>
            /// Compares two digit runs by value without parsing them, so runs of any length work
            /// without overflow. Leading zeros are skipped, and a run with more significant digits
            /// is larger. Runs of equal length compare digit by digit, and only when the values are
            /// equal does the run with more leading zeros sort first. Example: "7" against "12"
            /// gives -1 on length; "007" against "7" gives -1 on the zero count.
            /// </summary>
            private static int CompareNum(string s1, ref int i1, string s2, ref int i2)
            {

                int nzStart1 = i1, nzStart2 = i2; // nz = non zero
                int end1 = i1, end2 = i2;

                // ScanNumEnd sets end to one past the last digit and nzStart to the first non-zero
                // digit, or to end when the run is all zeros.
                ScanNumEnd(s1, i1, ref end1, ref nzStart1);
                ScanNumEnd(s2, i2, ref end2, ref nzStart2);

                // The callers' indexes move to the last digit of each run, not past it, because
                // Compare increments both after this returns.
                int start1 = i1; i1 = end1 - 1;
                int start2 = i2; i2 = end2 - 1;

                // Significant-digit counts; for "0042" this is 4 minus 2 = 2.
                int nzLength1 = end1 - nzStart1;
                int nzLength2 = end2 - nzStart2;

                // More significant digits always means a larger number, whatever the digits are:
                // "99" sorts before "100".
                if (nzLength1 < nzLength2)
                    return -1;
                else if (nzLength1 > nzLength2)
                    return 1;

                // The lengths are equal here, so j2 never passes the end of its run while j1 walks
                // up to i1. Digit chars compare in numeric order. For an all-zero run the loop
                // body does not run.
                int j1 = nzStart1, j2 = nzStart2;

                while (j1 <= i1)
                {
                    int result = s1[j1].CompareTo(s2[j2]);
                    if (result != 0)
                        return result;
                    j1++;
                    j2++;
                }

                // These are whole run lengths including zeros. Since the values are equal, only
                // the zero counts can differ: "007" (3) against "07" (2) returns -1.
                int zeroLength1 = end1 - start1;
                int zeroLength2 = end2 - start2;

                if (zeroLength1 == zeroLength2)
                    return 0;
                if (zeroLength1 > zeroLength2)
                    return -1;
                return 1;
            }

            /// <summary>
            /// Precondition: s[start] is a digit. Leading '0's advance nzStart until the first
            /// other digit. The break stops before Char.IsDigit would be called with an index equal
            /// to s.Length, which throws. Example: "0090x" from 0 gives nzStart 2 and end 4.
            /// </summary>
            private static void ScanNumEnd(string s, int start, ref int end, ref int nzStart)
            {
                nzStart = start;
                end = start;
                bool countZeros = true;
                while (Char.IsDigit(s, end))
                {
                    // Once a non-zero digit is seen, countZeros stays false, so a zero inside the
                    // number, such as the 0 in "90", is not skipped.
                    if (countZeros && s[end].Equals('0'))
                        nzStart++;
                    else
                        countZeros = false;
                    end++;
                    if (end >= s.Length) break;
                }
            }
            #endregion

        }
        #endregion public - PaintInfo Members

        #region PNG - paint file parsing Members
        /// <summary>
        /// Passed to TrimEnd, which removes any trailing run of these chars rather than the exact
        /// ".PNG" suffix. The name is upper-cased first, so the set only needs capitals.
        /// </summary>
        private char[] PNGchars = { '.', 'P', 'N', 'G' };

        /// <summary>
        /// Turns an upper-cased, extension-trimmed path into an index key. The name after the last
        /// backslash needs at least three comma-separated parts: a group such as "PERM_BACK_SOLID",
        /// a paint-type word, and a dash-separated list of surface letters. Returns false when the
        /// group or paint type is not recognised. Example:
        /// "PERM_BACK_SOLID,SURFACERESTORATION,MO-D" yields the kToothNum_1 code, the
        /// kPainttypeData2DRestorasurf code, mod1 = kM|kO and mod2 = kD.
        /// </summary>
        private bool PopulateKeyStruct(string filename, ref RecordLayout.IndexKey indexKey, ref RecordLayout.IndexValue indexValue)
        {
            #region get file's components
            // LastIndexOf returns -1 when there is no backslash, so iStart becomes 0 and the whole
            // string is used.
            int iStart = filename.LastIndexOf("\\") + 1;
            int iLength = ((filename.Length) - iStart);
            string namePart = filename.Substring(iStart, iLength);
            // With fewer than three comma parts, nameParts[2] throws IndexOutOfRangeException.
            string[] nameParts = namePart.Split(',');
            // groupParts[0] picks the tooth set and groupParts[1] the representative tooth;
            // groupParts[2] is read only for surface restorations.
            string[] groupParts = nameParts[0].Split(new char[] { '_' });
            // These pieces are read later only when the name is not a pit or cusp.
            string[] surfacePieces = nameParts[2].Split(new char[] { '-' });

            #endregion

            #region Teeth
            // The first underscore field picks "PRIM" or "PERM", and the second picks one
            // representative tooth; any other word rejects the file. A "PRIM" or "PERM" group with
            // no second field throws on groupParts[1].
            switch (groupParts[0])
            {
                case "PRIM":
                    // PopulateReadKey must produce these same m_tCodes values from a tooth number,
                    // or the stored image cannot be found.
                    switch (groupParts[1])
                    {
                        case "BACK":
                            indexKey.teethno = (int)(m_tCodes.Item(ERallatoToothNumber.kToothNum_33));
                            break;
                        case "FRONT":
                            indexKey.teethno = (int)(m_tCodes.Item(ERallatoToothNumber.kToothNum_35));
                            break;
                        case "LEFT":
                            indexKey.teethno = (int)(m_tCodes.Item(ERallatoToothNumber.kToothNum_45));
                            break;
                        case "RIGHT":
                            indexKey.teethno = (int)(m_tCodes.Item(ERallatoToothNumber.kToothNum_50));
                            break;
                        default: return false;
                    }//groupParts[1];
                    break;
                case "PERM":
                    switch (groupParts[1])
                    {
                        case "BACK":
                            indexKey.teethno = (int)(m_tCodes.Item(ERallatoToothNumber.kToothNum_1));
                            break;
                        case "MIDDLE":
                            indexKey.teethno = (int)(m_tCodes.Item(ERallatoToothNumber.kToothNum_4));

                            break;
                        case "FRONT":
                            indexKey.teethno = (int)(m_tCodes.Item(ERallatoToothNumber.kToothNum_6));
                            break;
                        case "LOWER":
                            indexKey.teethno = (int)(m_tCodes.Item(ERallatoToothNumber.kToothNum_17));
                            break;
                        case "LEFT":
                            indexKey.teethno = (int)(m_tCodes.Item(ERallatoToothNumber.kToothNum_20));
                            break;
                        case "RIGHT":
                            indexKey.teethno = (int)(m_tCodes.Item(ERallatoToothNumber.kToothNum_30));
                            break;
                        default: return false;

                    }//groupParts[1];
                    break;
                default: return false;

            }//groupParts[0];			
            #endregion

            #region PaintType
            // Paint-type words are found by substring, so the order of tests matters.
            // "34CROWNHATCHED" and "34CROWNOUTLINE" are tried before "34CROWN", and every 34CROWN
            // form comes before "CROWNHATCHED", which would also match "34CROWNHATCHED".
            namePart = nameParts[1];
            if (namePart.IndexOf("SURFACERESTORATION", 0) > -1)
            {
                // Only surface restorations read a third group field, "SOLID", "DOT" or "HATCHED";
                // a group with only two fields throws here.
                switch (groupParts[2])
                {
                    case "SOLID":
                        indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeData2DRestorasurf));

                        break;
                    case "DOT":
                        indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeData2DResdot));

                        break;
                    case "HATCHED":
                        indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeData2DRestorahatch));

                        break;
                    default: return false;
                }
            }
            else if (namePart.IndexOf("FRACTURED", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeDataFracture));

            }
            else if (namePart.IndexOf("NONFUNCTIONAL", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeDataNonfunctional));

            }
            else if (namePart.IndexOf("UNERUPTED", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeDataUnerupted));

            }
            else if (namePart.IndexOf("DRIFTINGMESIAL", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeDataDrifting2mesial));

            }

            else if (namePart.IndexOf("DRIFTINGDISTAL", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeDataDrifting2distal));

            }
            else if (namePart.IndexOf("34CROWNHATCHED", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeData34crownhatched));

            }
            else if (namePart.IndexOf("34CROWNOUTLINE", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeData34crownoutline));

            }
            else if (namePart.IndexOf("34CROWN", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeData34crown));

            }
            else if (namePart.IndexOf("SEALANT", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeDataSealant));

            }
            else if (namePart.IndexOf("CROWNHATCHED", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeDataCrownhatch));

            }
            else if (namePart.IndexOf("CROWNSOLID", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeDataCrownsolid));

            }
            else if (namePart.IndexOf("EXTRACTION", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeDataExtraction));

            }
            else if (namePart.IndexOf("ABRASION", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttype2DDataAbrasion));

            }
            else if (namePart.IndexOf("INLAYDOTTED", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttype2DDataDottedInlay));

            }
            else if (namePart.IndexOf("INLAYHATCHED", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttype2DDataHatchedInlay));

            }
            else if (namePart.IndexOf("INLAYSOLID", 0) > -1)
            {
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttype2DDataSolidInlay));

            }
            else if (IsPitOrCusp(namePart))
            {
                // A pit or cusp name has no paint word of its own. The default code only marks it
                // for the section below, which replaces it.
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeDefault));
            }
            else
            {
                // Unknown paint word: the caller skips the file and writes nothing for it.
                return false;
            }
            #endregion

            #region Surfaces, Pits and Cusps

            // Pit and cusp names carry their detail in the second part; all others carry it in the
            // third. A name marked with the default code above always takes the else branch below.
            if (indexKey.painttype == (int)m_pCodes.Item(EPaintType.kPainttypeDefault))
            { namePart = nameParts[1]; }
            else
            { namePart = nameParts[2]; }
            // Pit and cusp names go to the else branch; anything else is parsed as surface
            // letters.
            if (!IsPitOrCusp(namePart))
            {
                // iterate thru all surfaces
                for (int i = 0; i < surfacePieces.Length; i++)
                {
                    // Up to three dash-separated pieces fill mod1, mod2 and mod3 in order. An
                    // empty piece, as in "MO--D", leaves its slot as it was, and later pieces keep
                    // their positions.
                    namePart = surfacePieces[i]; // portion of file name regarding surface and file extension
		
                    // Starts empty for each piece, so flags never carry over from one piece into
                    // the next.
                    EPaint2DSurfMaskFlags modCode = (EPaint2DSurfMaskFlags)0;

                    // Empty pieces are skipped without touching mod1 to mod3.
                    if (namePart.Length > 0)
                    {	// extract surface restoration table information in filename
                        char[] mod = namePart.ToCharArray();
                
                        // Only chars listed by GetAllSurfaceMasks count, each at most once and in
                        // that list's order, so "MMO" and "OM" give the same flags. The ToArray
                        // cast needs those entries to be chars.
                        ArrayList allSurfaceMasks = MODCodesData.GetAllSurfaceMasks();
                        ArrayList pieceLetters = new ArrayList(mod);
                        ArrayList knownLetters = new ArrayList();
                        for (int j = 0; j < allSurfaceMasks.Count; j++)
                        {
                            if (pieceLetters.IndexOf(allSurfaceMasks[j]) >= 0)
                                knownLetters.Add(allSurfaceMasks[j]);
                        }
                        char[] maskLetters = (char[])knownLetters.ToArray(typeof(char));
                        for (int j = 0; j < maskLetters.Length; j++)
                        {
                            // Each known letter maps to one flag, and the flags are ORed. A listed
                            // char with no case here is skipped; continue moves on to the next
                            // letter.
                            switch (maskLetters[j])
                            {
                                case 'M': modCode |= EPaint2DSurfMaskFlags.kM; break;
                                case 'O': modCode |= EPaint2DSurfMaskFlags.kO; break;
                                case 'D': modCode |= EPaint2DSurfMaskFlags.kD; break;
                                case 'L': modCode |= EPaint2DSurfMaskFlags.kL; break;
                                case 'F': modCode |= EPaint2DSurfMaskFlags.kF; break;
                                // '5' is handled like the letters and adds kOverlap5mm: "MO5"
                                // gives kM|kO|kOverlap5mm, provided GetAllSurfaceMasks lists '5'.
                                case '5': modCode |= EPaint2DSurfMaskFlags.kOverlap5mm; break;
                                default:
                                    continue;
                            }

                        }
                        // A fourth or later piece is dropped: continue moves to the next piece
                        // without storing its flags.
                        switch (i)
                        {
                            case 0:
                                indexKey.mod1 = modCode; break;
                            case 1:
                                indexKey.mod2 = modCode; break;
                            case 2:
                                indexKey.mod3 = modCode; break;
                            default:
                                continue;
                        }
                    }
                }
            }
            else
            {
                // Pits and cusps are stored under the surface-restoration code with one flag in
                // mod1, replacing whatever paint type was chosen above. The first matching name in
                // the order below wins. A read must therefore pass the kPainttypeData2DRestorasurf
                // value with that flag as sr1.
                indexKey.painttype = (int)(m_pCodes.Item(EPaintType.kPainttypeData2DRestorasurf));
                if (namePart.IndexOf("DISTOLINGUALCUSP", 0) > -1)
                    indexKey.mod1 |= EPaint2DSurfMaskFlags.kCuspD;
                else if (namePart.IndexOf("DISTOBUCCALCUSP", 0) > -1)
                    indexKey.mod1 |= EPaint2DSurfMaskFlags.kCuspB;
                else if (namePart.IndexOf("MESIOLINGUALCUSP", 0) > -1)
                    indexKey.mod1 |= EPaint2DSurfMaskFlags.kCuspM;
                else if (namePart.IndexOf("MESIOBUCCALCUSP", 0) > -1)
                    indexKey.mod1 |= EPaint2DSurfMaskFlags.kCuspL;
                else if (namePart.IndexOf("PIT6", 0) > -1)
                    indexKey.mod1 |= EPaint2DSurfMaskFlags.kPit6;
                else if (namePart.IndexOf("PIT5", 0) > -1)
                    indexKey.mod1 |= EPaint2DSurfMaskFlags.kPit5;
                else if (namePart.IndexOf("PIT4", 0) > -1)
                    indexKey.mod1 |= EPaint2DSurfMaskFlags.kPit4;
                else if (namePart.IndexOf("PIT3", 0) > -1)
                    indexKey.mod1 |= EPaint2DSurfMaskFlags.kPit3;
                else if (namePart.IndexOf("PIT2", 0) > -1)
                    indexKey.mod1 |= EPaint2DSurfMaskFlags.kPit2;
                else if (namePart.IndexOf("PIT1", 0) > -1)
                    indexKey.mod1 |= EPaint2DSurfMaskFlags.kPit1;
            }
            #endregion
            // Reaching here means both tooth and paint type were recognised; the surface flags may
            // still be empty.
            return true;
        }

        /// <summary>
        /// Builds a key of the same shape PopulateKeyStruct stored and looks it up in the index
        /// file. The requested tooth is folded onto one of the representative teeth used when
        /// writing. painttype is given as an EPaintType value and translated to its stored code,
        /// and the three mask arguments go into mod1 to mod3. Returns false for an unsupported
        /// tooth or a key absent from the index. A missing index file or bad contents throw.
        /// </summary>
        private bool PopulateReadKey(short tooth, int painttype, EPaint2DSurfMaskFlags sr1, EPaint2DSurfMaskFlags sr2, EPaint2DSurfMaskFlags sr3, ref RecordLayout.IndexValue indexValue)
        {
            // Filled field by field below; its equality with a stored key decides whether the
            // lookup succeeds.
            RecordLayout.IndexKey ik = new RecordLayout.IndexKey();

            #region Read indexValue
            // The whole index file is read on every lookup; lookups at the same moment share it.
            FileStream f = new FileStream(GetInstallDir() + "PaintTypesBitmap.idx", FileMode.Open, FileAccess.Read, FileShare.Read);
            Hashtable h;
            // Deserializing needs the same IndexKey and IndexValue types that WriteAllData
            // serialized.
            BinaryFormatter deHash = new BinaryFormatter();
            try
            {
                // The index must hold a Hashtable written by WriteAllData; the cast throws
                // InvalidCastException for anything else.
                h = (Hashtable)deHash.Deserialize(f);
            }
            catch (System.Runtime.Serialization.SerializationException ex)
            {
                // Rethrown to the caller after the finally block closes the stream.
                throw ex;
            }
            finally
            {
                // Runs whether or not deserialization fails, so the index file is not left open.
                f.Close();
            }
            #endregion

            #region Filter-In RecordLayout.IndexKey

            #region Teeth
            // Case labels are raw tooth numbers, while the stored values come from m_tCodes,
            // matching how PopulateKeyStruct filled teethno. 0 and anything above 52 return false.
            switch (tooth) 
            {
                // For 33 to 52: 33-34, 41-44 and 51-52 use the kToothNum_33 code, and 35-40 and
                // 45-50 use the kToothNum_35 code. So 34 and 43 share one image, and 37 and 48
                // share another.
                case 33:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_33);
                    break;
                case 34:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_33);
                    break;
                case 35:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_35);
                    break;
                case 36:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_35);
                    break;
                case 37:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_35);
                    break;
                case 38:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_35);
                    break;
                case 39:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_35);
                    break;
                case 40:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_35);
                    break;
                case 41:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_33);
                    break;
                case 42:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_33);
                    break;
                case 43:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_33);
                    break;               
				case 44:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_33);
                    break;
                case 45:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_35);
                    break;               
				case 46:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_35);
                    break;               
				case 47:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_35);
                    break;               
				case 48:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_35);
                    break;               
				case 49:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_35);
                    break;               
				case 50:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_35);
                    break;               
				case 51:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_33);
                    break;               
				
                // For 1 to 32: 1-3, 14-19 and 30-32 use kToothNum_1; 4-5, 12-13, 20-21 and 28-29
                // use kToothNum_4; 6-11 and 22-27 use kToothNum_6.
                case 1:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_1);
                    break;
                case 2:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_1);
                    break;
                case 3:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_1);
                    break;
                case 4:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_4);
                    break;
                case 5:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_4);
                    break;
                case 6:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_6);
                    break;               
				case 7:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_6);
                    break;               
				case 8:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_6);
                    break;               
				case 9:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_6);
                    break;               
				case 10:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_6);
                    break;               
				case 11:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_6);
                    break;               
				case 12:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_4);
                    break;               
				case 13:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_4);
                    break;               
				case 14:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_1);
                    break;               
				case 15:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_1);
                    break;               
				case 16:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_1);
                    break;               
				case 17:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_1);
                    break;               
				case 18:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_1);
                    break;               
				case 19:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_1);
                    break;               
				case 20:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_4);
                    break;               
				case 21:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_4);
                    break;               
				case 22:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_6);
                    break;               
				case 23:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_6);
                    break;               
				case 24:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_6);
                    break;               
				case 25:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_6);
                    break;               
				case 26:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_6);
                    break;               
				case 27:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_6);
                    break;               
				case 28:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_4);
                    break;               
				case 29:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_4);
                    break;               
				case 30:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_1);
                    break;               
				case 31:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_1);
                    break;               
				case 32:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_1);
                    break;
                case 52:
                    ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_33);
                    break;
                default: return false;
            }
		#endregion

		#region Painttype
            // Case labels are EPaintType values, while the key stores m_pCodes codes, so callers
            // pass the enum value, not the stored code.
            switch (painttype)
            {
                case (int)EPaintType.kPainttype2DDataCrownOnTooth: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttype2DDataCrownOnTooth);
                    break;
                case (int)EPaintType.kPainttypeData2DRestorasurf: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeData2DRestorasurf);
                    break;
                case (int)EPaintType.kPainttypeData2DResdot: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeData2DResdot);
                    break;
                case (int)EPaintType.kPainttypeData2DRestorahatch: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeData2DRestorahatch);
                    break;
                case (int)EPaintType.kPainttypeDataFracture: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeDataFracture);
                    break;
                case (int)EPaintType.kPainttypeDataNonfunctional: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeDataNonfunctional);
                    break;
                case (int)EPaintType.kPainttypeDataUnerupted: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeDataUnerupted);
                    break;
                case (int)EPaintType.kPainttypeDataDrifting2mesial: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeDataDrifting2mesial);
                    break;
                case (int)EPaintType.kPainttypeDataDrifting2distal:
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeDataDrifting2distal);
                    break;
                case (int)EPaintType.kPainttypeData34crownhatched: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeData34crownhatched);
                    break;
                case (int)EPaintType.kPainttypeData34crownoutline:
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeData34crownoutline);
                    break;
                case (int)EPaintType.kPainttypeData34crown: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeData34crown);
                    break;
                case (int)EPaintType.kPainttypeDataSealant: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeDataSealant);
                    
                    // For sealant, the tooth chosen above is replaced by one of four other
                    // representatives. The raw tooth number is compared against tooth codes from
                    // m_tCodes: inside the kToothNum_1 to kToothNum_32 codes it picks kToothNum_20
                    // or kToothNum_30, and otherwise kToothNum_50 or kToothNum_45.
                    if ((tooth >= (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_1)) && (tooth <= (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_32)))
                    {
                        // The kToothNum_1 to kToothNum_8 and kToothNum_17 to kToothNum_24 code
                        // ranges use kToothNum_20; the rest of the range uses kToothNum_30.
                        if ((tooth >= (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_1) && tooth <= (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_8)) ||
                            (tooth >= (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_17) && tooth <= (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_24)))
                        {
                            // Example: a tooth between the kToothNum_17 and kToothNum_24 codes
                            // gets the kToothNum_20 sealant image.
                            ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_20);
                        }
                        else
                        {
                            ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_30);
                        }
                    }
                    else
                    {
                        // Outside the first range, the kToothNum_33 to kToothNum_37 and
                        // kToothNum_43 to kToothNum_47 code ranges use kToothNum_50, and every
                        // other tooth uses kToothNum_45.
                        if ((tooth >= (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_33) && tooth <= (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_37)) ||
                            (tooth >= (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_43) && tooth <= (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_47)))
                        {
                            ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_50);
                        }
                        else
                        {
                            ik.teethno = (int)m_tCodes.Item(ERallatoToothNumber.kToothNum_45);
                        }
                    }
                    break;
                case (int)EPaintType.kPainttypeDataCrownhatch: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeDataCrownhatch); 
                    break;
                case (int)EPaintType.kPainttypeDataCrownsolid: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeDataCrownsolid); 
                    break;
                case (int)EPaintType.kPainttypeDataExtraction: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeDataExtraction); 
                    break;
                case (int)EPaintType.kPainttype2DDataAbrasion: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttype2DDataAbrasion); 
                    break;
                case (int)EPaintType.kPainttype2DDataDottedInlay: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttype2DDataDottedInlay);
                    break;
                case (int)EPaintType.kPainttype2DDataHatchedInlay: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttype2DDataHatchedInlay);
                    break;
                case (int)EPaintType.kPainttype2DDataSolidInlay: 
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttype2DDataSolidInlay);
                    break;
                default: 
                    // Any value not listed looks for a kPainttypeDefault entry. PopulateKeyStruct
                    // replaces that code before storing, so such a request finds no entry and
                    // ReadData throws.
                    ik.painttype = (int)m_pCodes.Item(EPaintType.kPainttypeDefault);
                    break;
            }	
		#endregion

            #region Surfaces
            // The flags must equal the stored mod1 to mod3 exactly; a request for kM alone does
            // not find an image stored as kM|kO.
            ik.mod1 = sr1;
            ik.mod2 = sr2;
            ik.mod3 = sr3;
            if ((int)sr1 == short.MinValue) // short.MinValue is out of the EPaint2DSurfMaskFlags range, so it is mapped to kPit6
                ik.mod1 = EPaint2DSurfMaskFlags.kPit6;
            #endregion
            #endregion

            #region Return value
            // Hashtable returns null for a missing key rather than throwing, which becomes the
            // false result.
            object value = h[ik];
            if (value == null)
                return false;
            // ReadData uses only the offset and filesize of this value.
            indexValue = (RecordLayout.IndexValue)value;
            return true;

            #endregion
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException when two files parse to the same key, which ends
        /// WriteAllData; a later duplicate never overwrites an earlier one.
        /// </summary>
        private void AddIndexRecord(RecordLayout.IndexKey iKey, RecordLayout.IndexValue iValue, ref Hashtable paintTypeDI)
        {
            paintTypeDI.Add(iKey, iValue);
        }
        #endregion PNG Members

        #region Helpers
        /// <summary>
        /// Substring tests, so any name containing one of these words counts; "PIT12" matches
        /// through "PIT1". The list is the same set of names PopulateKeyStruct turns into mod1
        /// flags.
        /// </summary>
        private bool IsPitOrCusp(string paintType)
        {
            if ((paintType.IndexOf("DISTOLINGUALCUSP", 0) > -1) ||
                (paintType.IndexOf("DISTOBUCCALCUSP", 0) > -1) ||
                (paintType.IndexOf("MESIOLINGUALCUSP", 0) > -1) ||
                (paintType.IndexOf("MESIOBUCCALCUSP", 0) > -1) ||
                (paintType.IndexOf("PIT6", 0) > -1) ||
                (paintType.IndexOf("PIT5", 0) > -1) ||
                (paintType.IndexOf("PIT4", 0) > -1) ||
                (paintType.IndexOf("PIT3", 0) > -1) ||
                (paintType.IndexOf("PIT2", 0) > -1) ||
                (paintType.IndexOf("PIT1", 0) > -1))
                return true;

            return false;
        }

        /// <summary>
        /// The path from RegFuncs.GetPelneroExePath must not be null. An empty result selects the
        /// fallback, and the directory is created if absent.
        /// </summary>
        private string GetInstallDir()
        {
            string exePath = RegFuncs.GetPelneroExePath();
            // The result is concatenated directly with a file name, so it must end in a separator,
            // as this fallback does.
            if (exePath.Length == 0) exePath = "c:\\MmfFiles\\";
            if (!Directory.Exists(exePath)) Directory.CreateDirectory(exePath);
            return exePath;
        }
        #endregion

        #region Read PNGs
        /// <summary>
        /// ArrayList.Remove drops the first matching entry and does nothing when the path is
        /// absent.
        /// </summary>
        private void RemoveBitmap(string file)
        {
            m_temporaryBitmaps.Remove(file);
        }


        /// <summary>
        /// Rebuilds PaintTypesBitmap.dat and PaintTypesBitmap.idx from scratch. FileMode.Create
        /// truncates both, and FileShare.None keeps other openers out until they are closed. Files
        /// are handled in KeyComparer order, and each accepted image gets the next count and is
        /// written at the running offset. The index is serialized only after every image is
        /// written.
        /// </summary>
        public void WriteAllData()
        {
            #region StreamWriter & DHFields
            FileStream os = new FileStream(GetInstallDir() + "PaintTypesBitmap.dat", FileMode.Create, FileAccess.Write, FileShare.None);
            FileStream indexFs = new FileStream(GetInstallDir() + "PaintTypesBitmap.idx", FileMode.Create, FileAccess.Write, FileShare.None);
            // Maps each IndexKey to an IndexValue holding the image's offset and size in the data
            // file.
            Hashtable paintTypeDI = new Hashtable();
            // count numbers accepted files from 1. offset is where the next record starts: the sum
            // of ObjectSize over all records written so far.
            uint count = 0;
            uint offset = 0;
            // Wraps os, so closing this writer at the end also closes os.
            BinaryWriter b = new BinaryWriter(os, Encoding.Default);

            if (os == null)
            {
                throw new System.Exception("Cannot call write on closed PaintTypeUtility.Write()");
            }
            #endregion

            #region Sort FilesList

            // get directory file list
            string[] fileList = Directory.GetFiles(@"F:\3D\AllPaintTypes");

            // sort files
            KeyComparer kc = new KeyComparer();
            // Sorting makes offsets repeatable for the same set of files, since Directory.GetFiles
            // does not promise an order.
            Array.Sort(fileList, kc);
            #endregion

            #region Iterate Files -> Write Data & populate IndexKeyValuePair
            BinaryFormatter serHash;
            for (int i = 0; i < fileList.Length; i++)
            {
                // EndsWith is case-sensitive, so only names ending in lower-case ".png" are
                // packed; the name is upper-cased only afterwards for parsing.
                if (fileList[i].EndsWith(".png"))
                {
                    Stream fsi = new FileStream(fileList[i],
                            FileMode.Open,
                            FileAccess.Read);
                    // startIndex is where the next chunk lands in buffer; it ends equal to the
                    // file length.
                    int startIndex = 0;
                    int bufferSize = 1024;
                    System.IO.BinaryReader br = new System.IO.BinaryReader(fsi);

                    br.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);

                    // Sized to the whole file. ReadBytes returns an empty array at end of stream,
                    // which ends the loop.
                    byte[] buffer = new System.Byte[br.BaseStream.Length];
                    while (true)
                    {
                        // ReadBytes may return fewer than bufferSize bytes; only buf.Length bytes
                        // are copied.
                        byte[] buf = br.ReadBytes(bufferSize);
                        if (buf.Length == 0)
                            break;

                        System.Array.Copy(buf, 0, buffer, startIndex, buf.Length);
                        startIndex += buf.Length;
                    }

                    // A fresh key and value for each file, so nothing from the previous file
                    // carries over.
                    RecordLayout.IndexKey indexKey = new RecordLayout.IndexKey();
                    RecordLayout.IndexValue indexValue = new RecordLayout.IndexValue();
                    // A parse failure skips the file entirely: nothing is written, count does not
                    // advance, and no key is added.
                    if (PopulateKeyStruct(fileList[i].ToUpper().TrimEnd(PNGchars), ref indexKey, ref indexValue))
                    {

                        // filesize is the true image length; the record written may be larger,
                        // since each class has a fixed ObjectSize.
                        indexValue.filesize = buffer.Length;
                        // Incremented before the size check, so an image that no class accepts
                        // still uses up a count number, though it gets no record.
                        count++;
                        // offset starts at 0, so the first record's offset is 0 on either branch.
                        if (count == 1)
                            indexValue.offset = 0;
                        else
                            indexValue.offset = (int)offset;
                        //Add IndexKeyValue to Hashtable
                        AddIndexRecord(indexKey, indexValue, ref paintTypeDI);
                        #region Actual Writing
                        // calculate the size of the buffer array
                        if ((br.BaseStream.Length > 0) && (br.BaseStream.Length <= _1K))
                        {
                            // input files that are smaller than the 
                            // default size (1000) to accomodate them

                            // populate the structure
                            RecordLayout_1K full = new RecordLayout_1K();
                            // Branch choice for every size class: the smallest class whose limit
                            // is at or above the length wins, with inclusive limits. Example: 1000
                            // bytes goes to RecordLayout_1K, 1001 to RecordLayout_3K, 5200 to
                            // RecordLayout_7K.
                            full.CopyBytes(ref buffer);

                            // assign a count to the record
                            full.Index = count;

                            // assign that size of the record depending on
                            //  the number of bytes read in the
                            //  File stream
                            full.Length = (uint)buffer.Length;

                            // keep track of record size
                            // set the record size according to ObjectSize
                            offset += (uint)full.ObjectSize;

                            // store the point where this record points to
                            full.RecToNextPtr = offset;
                            // Each record is written at its own offset, and RecToNextPtr already
                            // holds where the next one will start. A first image of 800 bytes
                            // lands at 0, and the next begins at RecordLayout_1K's ObjectSize.
                            full.Write(os, indexValue.offset);
                        }
                        else if ((br.BaseStream.Length > _1K) && (br.BaseStream.Length <= _3K))
                        {
                            // Same steps as the 1K branch, for lengths 1001 to 3000; only the
                            // record class and its ObjectSize differ.
                            RecordLayout_3K full = new RecordLayout_3K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            // set the record size according to ObjectSize
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _3K) && (br.BaseStream.Length <= _4K))
                        {
                            RecordLayout_4K full = new RecordLayout_4K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            // set the record size according to ObjectSize
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _4K) && (br.BaseStream.Length <= _5K))
                        {
                            RecordLayout_5K full = new RecordLayout_5K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            // set the record size according to ObjectSize
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _5K) && (br.BaseStream.Length <= _7K))
                        {
                            // Lengths 5001 to 7000; with no class between 5K and 7K, a 5200-byte
                            // image takes a 7K record.
                            RecordLayout_7K full = new RecordLayout_7K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);
                        }
                        else if ((br.BaseStream.Length > _7K) && (br.BaseStream.Length <= _8K))
                        {
                            RecordLayout_8K full = new RecordLayout_8K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _8K) && (br.BaseStream.Length <= _15K))
                        {
                            // Lengths 8001 to 15000 all share the 15K class.
                            RecordLayout_15K full = new RecordLayout_15K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _15K) && (br.BaseStream.Length <= _17K))
                        {
                            RecordLayout_17K full = new RecordLayout_17K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _17K) && (br.BaseStream.Length <= _18K))
                        {
                            RecordLayout_18K full = new RecordLayout_18K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _18K) && (br.BaseStream.Length <= _19K))
                        {
                            RecordLayout_19K full = new RecordLayout_19K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);
                        }
                        else if ((br.BaseStream.Length > _19K) && (br.BaseStream.Length <= _20K))
                        {
                            RecordLayout_20K full = new RecordLayout_20K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _20K) && (br.BaseStream.Length <= _21K))
                        {
                            RecordLayout_21K full = new RecordLayout_21K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _21K) && (br.BaseStream.Length <= _22K))
                        {
                            RecordLayout_22K full = new RecordLayout_22K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _22K) && (br.BaseStream.Length <= _23K))
                        {
                            RecordLayout_23K full = new RecordLayout_23K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _23K) && (br.BaseStream.Length <= _24K))
                        {
                            RecordLayout_24K full = new RecordLayout_24K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _24K) && (br.BaseStream.Length <= _25K))
                        {
                            RecordLayout_25K full = new RecordLayout_25K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _25K) && (br.BaseStream.Length <= _26K))
                        {
                            RecordLayout_26K full = new RecordLayout_26K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _26K) && (br.BaseStream.Length <= _27K))
                        {
                            RecordLayout_27K full = new RecordLayout_27K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _27K) && (br.BaseStream.Length <= _35K))
                        {
                            // Lengths 27001 to 35000 share the 35K class; the 37K class below is
                            // the largest.
                            RecordLayout_35K full = new RecordLayout_35K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else if ((br.BaseStream.Length > _35K) && (br.BaseStream.Length <= _37K))
                        {
                            RecordLayout_37K full = new RecordLayout_37K();
                            full.CopyBytes(ref buffer);
                            full.Index = count;
                            full.Length = (uint)buffer.Length;
                            offset += (uint)full.ObjectSize;
                            full.RecToNextPtr = offset;
                            full.Write(os, indexValue.offset);

                        }
                        else
                        {
                            // No record holds an empty image or one over 37000 bytes, so it is not indexed.
                            paintTypeDI.Remove(indexKey);
                        }
                        #endregion
                    } //PopulateKeyStruct ends
                    // Closed for every .png file, accepted or not, before the next file opens.
                    br.Close();
                    fsi.Close();
                }
            }
            #endregion
            // Serialize PaintTypeHashTable
            serHash = new BinaryFormatter();
            try
            {
                // The Hashtable holds only keys whose records were written. ReadData's lookups
                // rely on this file and the data file coming from the same run.
                serHash.Serialize(indexFs, paintTypeDI);
            }
            catch (System.Runtime.Serialization.SerializationException ex)
            {
                throw ex;
            }

            #region Close the streams
            // Closes os through the writer; the explicit closes below then release both files.
            b.Close();
            if (os != null)
            {
                os.Close();
            }

            if (indexFs != null)
            {
                indexFs.Close();
            }
            #endregion
        }

        /// <summary>
        /// Returns the image stored for a tooth, paint type and three surface masks. It throws an
        /// Exception carrying m_dataNotFound when PopulateReadKey finds no entry. Each call opens a
        /// record reader on the data file, reads filesize bytes at the indexed offset, and closes
        /// and cleans up the reader before returning. file is passed by reference to that read.
        /// </summary>
        public Bitmap ReadData(short tooth, int painttype, EPaint2DSurfMaskFlags sr1, EPaint2DSurfMaskFlags sr2, EPaint2DSurfMaskFlags sr3, ref string file)
        {
            #region Initialize Read Parameters
            string pFile = "PaintTypesBitmap.dat";
            RecordLayout.IndexValue indexValue = new RecordLayout.IndexValue();
            #endregion

            #region Read Indexes
            // The index lookup runs before the data file is opened, so a missing key never touches
            // it.
            if (!PopulateReadKey(tooth, painttype, sr1, sr2, sr3, ref indexValue))
                throw new System.Exception(m_dataNotFound);
            #endregion

            #region Read Image
            // A new reader for each call, on the same data file that WriteAllData produced.
            IRecordLayoutStructReader read = new RecordLayoutStructReader(GetInstallDir() + pFile);
            read.Open();
            // offset and filesize come straight from the index record written by WriteAllData.
            Bitmap bmp = read.Read(indexValue.offset, indexValue.filesize, ref file);
            read.Close();
            // CleanUp follows Close here; both run only when Read returns normally.
            read.CleanUp();
            #endregion  

            return bmp;
        }

        /// <summary>
        /// Message of the exception ReadData throws when a tooth, paint type or surface combination
        /// has no stored image.
        /// </summary>
        private static string m_dataNotFound = "data not found";

        /// <summary>
        /// Records a path for RemoveTempFiles. The list is shared by every caller of Instance, and
        /// duplicates are kept.
        /// </summary>
        public void AddBitmap(string file)
        {
            m_temporaryBitmaps.Add(file);
        }

        /// <summary>
        /// Deletes each recorded path and the same path with every ".bmp" removed, so "x.png.bmp"
        /// also removes "x.png". File.Delete does not fail for a missing file; other failures are
        /// collected into sWarnings and the loop moves on. The list is not cleared, so a later call
        /// tries the same paths again.
        /// </summary>
        public void RemoveTempFiles()
        {
            string sWarnings = string.Empty;

            // Each path is handled on its own, so one failed delete does not stop the others.
            foreach (string s in m_temporaryBitmaps)
            {
                try
                {
                    // delete bmp file
                    File.Delete(s);

                    //delete png file
                    File.Delete(s.Replace(".bmp", null));
                }
                catch (Exception ex)
                {
                    sWarnings += ex.StackTrace;
                    continue;
                }
            }
        }

        /// <summary>
        /// Created inside Instance; because it is static, it outlives any single call and is shared
        /// across threads.
        /// </summary>
        private static volatile ArrayList m_temporaryBitmaps;

        #endregion Read PNGs

        #region data const
        //1k
        private const int _1K = 1000;
        /// <summary>
        /// The largest image, in bytes, that each record size of WriteAllData holds.
        /// </summary>
        private const int _3K = 3000;
        /// <summary>
        /// Lengths 3001 to 4000 select RecordLayout_4K.
        /// </summary>
        private const int _4K = 4000;
        /// <summary>
        /// Lengths 4001 to 5000 select RecordLayout_5K; the next class starts above 5000 and
        /// reaches up to 7000.
        /// </summary>
        private const int _5K = 5000;
        //7k
        private const int _7K = 7000;
        //8k
        private const int _8K = 8000;
        //15k
        private const int _15K = 15000;
        //17k
        private const int _17K = 17000;
        //18k
        private const int _18K = 18000;
        //19k
        private const int _19K = 19000;
        //20k
        private const int _20K = 20000;
        //21k
        private const int _21K = 21000;
        //22k
        private const int _22K = 22000;
        //23k
        private const int _23K = 23000;
        //24k
        private const int _24K = 24000;
        //25k
        private const int _25K = 25000;
        //26k
        private const int _26K = 26000;
        //27k
        private const int _27K = 27000;
        //35k
        private const int _35K = 35000;
        /// <summary>
        /// Largest accepted image length. A file of 37001 bytes or more, or of 0 bytes, is read and
        /// counted but gets neither a record nor an index entry.
        /// </summary>
        private const int _37K = 37000;
        #endregion
    }
}
