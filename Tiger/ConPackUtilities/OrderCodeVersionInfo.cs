/*
 * Holds four version strings and an ANSI flag, and turns a short code string into a System.Version
 * through two static tables. Both the IEDVersion property and the static GetPlatformIEDVersion
 * first try the ANSI table when the flag is true, then fall back to the general table. They differ
 * only when no table has the key: the property builds a PCMToolMessage and returns null, while the
 * static method returns 0.0. The property looks up _OrderCode_Version, not _IED_Version.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// This Class contains all Information from the Order Code and the Version Information.
    /// </summary>
    public class OrderCodeVersionInfo
    {
        private string _OrderCode_Version;
        private string _IED_Version;
        private string _ConPack_Version;
        private string _Product_Version;

        /// <summary>
        /// Chooses whether the ANSI table is consulted first in IEDVersion; it is set only by the
        /// constructor and has no property.
        /// </summary>
        private bool _isAnsi;

        public OrderCodeVersionInfo(string t_OrderCode_Version, string t_IED_Version, string t_ConPack_Version, 
                                    string t_Product_Version, bool isAnsi)
        {
            _OrderCode_Version = t_OrderCode_Version;
            _IED_Version = t_IED_Version;
            _ConPack_Version = t_ConPack_Version;
            _Product_Version = t_Product_Version;
            _isAnsi = isAnsi;
        }

        public string OrderCode_Version
        {
            set { _OrderCode_Version = value; }
            get { return _OrderCode_Version; }
        }

        public string IED_Version
        {
            set { _IED_Version = value; }
            get { return _IED_Version; }
        }

        public string ConPack_Version
        {
            set { _ConPack_Version = value; }
            get { return _ConPack_Version; }
        }

        public string Product_Version
        {
            set { _Product_Version = value; }
            get { return _Product_Version; }
        }

        /// <summary>
        /// Maps the order code version digits to the IED version.
        /// ANSI devices are looked up in the ANSI map first.
        /// </summary>
        public Version IEDVersion
        {
            get
            {
                // Example: "1E" with the ANSI flag set gives 4.0 from the ANSI table, and without
                // it 4.1 from the general table. "XB" is absent from the ANSI table, so even an
                // ANSI device falls through to the general table and gets 1.1. Keys use the
                // default comparer and are case-sensitive. A null _OrderCode_Version makes
                // ContainsKey throw ArgumentNullException.
                if (_isAnsi && IEDVersionsANSI.ContainsKey(_OrderCode_Version))
                {
                    return IEDVersionsANSI[_OrderCode_Version];
                }

                else if (IEDVersions.ContainsKey(_OrderCode_Version))
                    return IEDVersions[_OrderCode_Version];

                else
                {
                    // The message object is not stored, so any logging effect comes from its
                    // constructor alone.
                    new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Could not map Version to order code digits", DRAVEVIO.PCM.Utility.Logging.Category.INFO);
                    // Callers of this property must handle null, unlike GetPlatformIEDVersion,
                    // which returns 0.0 on a miss.
                    return null;
                }
            }
        }

        /// <summary>
        /// Maps the given version digits to the IED version, or 0.0 when no mapping exists.
        /// </summary>
        public static Version GetPlatformIEDVersion(string iedVersion, bool isAnsi)
        {
            // Uses the same ANSI-first order as IEDVersion, but the flag and key come from the
            // arguments rather than from the instance.
            if (isAnsi && IEDVersionsANSI.ContainsKey(iedVersion))
            {
                return IEDVersionsANSI[iedVersion];
            }

            else if (IEDVersions.ContainsKey(iedVersion))
                return IEDVersions[iedVersion];

            else
                return new Version(0, 0);
        }

        /// <summary>
        /// The collection initializer adds each entry with Add, so a duplicate key would throw when
        /// the type is first used. Several keys share a version; for example, "XC" and "C" both map
        /// to 2.0.
        /// </summary>
        private static readonly Dictionary<string, Version> IEDVersions 
            = new Dictionary<string, Version>()
        {
            {"XA", new Version(1, 0)}, {"XB", new Version(1, 1)}, {"XC", new Version(2, 0)}, {"XD", new Version(3, 0)},
            {"XE", new Version(4, 0)}, {"1E", new Version(4, 1)}, {"2E", new Version(4, 2)}, {"XF", new Version(5, 0)},
            {"XG", new Version(6, 0)}, {"1G", new Version(6, 1)}, {"XH", new Version(7, 0)}, 
            {"A", new Version(1, 0)}, {"B", new Version(1, 1)}, {"C", new Version(2, 0)}, {"D", new Version(3, 0)},
            {"E", new Version(4, 0)}, {"F", new Version(5, 0)}, {"G", new Version(6, 0)}, {"H", new Version(7, 0)}
        };

        /// <summary>
        /// Only keys that appear here override the general table for ANSI devices. For example,
        /// "1E" and "2E" map to 4.0 here instead of 4.1 and 4.2, while "XA" is absent and resolves
        /// to 1.0 through the general table.
        /// </summary>
        private static readonly Dictionary<string, Version> IEDVersionsANSI
            = new Dictionary<string, Version>()
        {
            {"XE", new Version(4, 0)}, {"1E", new Version(4, 0)}, {"2E", new Version(4, 0)},
            {"1G", new Version(6, 1)}, {"XH", new Version(7, 0)}, 
            {"E", new Version(4, 0)},
            {"G", new Version(6, 0)}, {"H", new Version(7, 0)}
        };
    }
}
