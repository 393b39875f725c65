/*
 * Maps each named setting, status value or command of one device variant to the dotted parameter
 * address string used to reach it, and picks the address set from the device version held in the
 * stored order code version info. The constructor stores that info object once and does not check
 * it. Each version-dependent getter first throws MemberAccessException if the info is null, then
 * compares IEDVersion with a fixed threshold (6.1 in most getters; some also or only use 6.0 or
 * 4.0) and returns the older or newer address. Getters that return a constant never read the info,
 * so they still work when it is null. Array getters build a new array on each call, and some
 * results are suffixes or templates that a caller must complete before use.
 */
using System;
using System.Diagnostics;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    /// <summary>
    /// Parameter addreses for the Tiger ED 1 variant
    /// </summary>
    class ParameterNamesEd1 : IParameterNames
    {
        /// <summary>
        /// The class's only state. The constructor sets it and every version-dependent getter reads
        /// it, and nothing here reassigns it, so one instance answers for a single device version
        /// for its whole life.
        /// </summary>
        OrderCodeVersionInfo ocvi;
        /// <summary>
        /// Constructor for ED1 export parameter names properties handler
        /// </summary>
        /// <param name="ocvi">Parameter list at OcVi in IedFamily.xml file</param>
        public ParameterNamesEd1(OrderCodeVersionInfo ocvi)
        {
            // A null argument is stored without complaint. The failure comes later, as a
            // MemberAccessException from the first version-dependent getter that is read, while
            // constant getters such as DebugParam keep returning their strings.
            this.ocvi = ocvi;
        }


        ///<summary>
        ///Debug parameter
        ///</summary>
        public string DebugParam
        {
            // Constant address, the same for every version; the version info is not read, so this
            // getter never throws.
            get { return "LD0.LLN0.NamPlt.eFD"; }
        }

        ///<summary>
        ///IP Address
        ///</summary>
        public string IPAddress
        {
            get
            {
                // The null guard must come before the version comparison; without it, reading
                // IEDVersion would fail with a NullReferenceException instead of this descriptive
                // exception. The same guard-then-compare pattern repeats in every
                // version-dependent getter below.
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Worked example of the threshold: IEDVersion 6.0 or 6.0.9 is below 6.1 and gets
                // the LLN0 address; 6.1, 6.1.0 and 6.2 are not below it and get the LDEV1 one.
                // RearPort returns exactly this same pair of strings.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LLN0.NamPlt.eIp";
                else
                    return "LD0.LDEV1.NamPlt.eIp";
            }
        }

        ///<summary>
        ///IP Subnet
        ///</summary>
        public string IPSubnet
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Uses the same threshold and the same LLN0-to-LDEV1 node change as IPAddress;
                // only the last segment differs.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LLN0.NamPlt.eIpSubNet";
                else
                    return "LD0.LDEV1.NamPlt.eIpSubNet";
            }
        }

        ///<summary>
        ///IP Gateway
        ///</summary>
        public string IPGateway
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Same node split as the other network addresses: the LLN0 name plate before 6.1,
                // the LDEV1 name plate from 6.1.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LLN0.NamPlt.eIpGateWay";
                else
                    return "LD0.LDEV1.NamPlt.eIpGateWay";
            }
        }

        ///<summary>
        ///Primary SNTP IP address
        ///</summary>
        public string SNTPPrimaryIPAddress
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // From 6.1 the SNTP addresses go to the GNRLLTMM1 node, not to LDEV1 where the IP,
                // subnet and gateway addresses go, so newer versions do not keep the network group
                // on one node.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LLN0.NamPlt.eIpSNTPpri";
                else
                    return "LD0.GNRLLTMM1.NamPlt.eIpSNTPpri";
            }
        }

        ///<summary>
        ///Secondary SNTP IP address
        ///</summary>
        public string SNTPSecondaryIPAddress
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Mirrors SNTPPrimaryIPAddress and differs only in the final eIpSNTPsec segment;
                // keep the two thresholds in step when changing either.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LLN0.NamPlt.eIpSNTPsec";
                else
                    return "LD0.GNRLLTMM1.NamPlt.eIpSNTPsec";
            }
        }

        ///<summary>
        ///IED - Order Code
        ///</summary>
        public string OrderCode
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Both the node and the data object change here: LPHD1's PhyNam before 6.1,
                // LDEV1's NamPlt from 6.1, while the attribute eOrdNum stays.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LPHD1.PhyNam.eOrdNum";
                else
                    return "LD0.LDEV1.NamPlt.eOrdNum";
            }
        }

        ///<summary>
        ///IED Software Revision
        ///</summary>
        public string IEDSoftwareRevision
        {
            // Constant for every version and independent of the stored info; it shares the
            // LPHD1.PhyNam prefix that many older-version addresses use.
            get { return "LD0.LPHD1.PhyNam.swRev"; }
        }

        ///<summary>
        ///IED-Main Order Category String
        ///</summary>
        public string OrderCategory
        {
            // Constant, so it is returned even for newer versions, where most other PhyNam
            // addresses have moved to other nodes.
            get { return "LD0.LPHD1.PhyNam.eCatNum"; }
        }

        ///<summary>
        ///IED - BAY NAME
        ///</summary>
        public string BayName
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Before 6.1 the bay name is in LPHD1.PhyNam; from 6.1 it is in LINF1.NamPlt, the
                // node that also holds the configuration name and product version in newer
                // versions.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LPHD1.PhyNam.eBayName";
                else
                    return "LD0.LINF1.NamPlt.eBayName";
            }
        }

        ///<summary>
        ///Redundancy Mode
        ///</summary>
        public string RedundancyMode
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Below 6.1 there is no redundancy address and the empty string is returned, so a
                // caller must check for empty before using the result as an address.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return string.Empty;
                else
                    return "LD0.RCHLCCH1.RedCfg.setVal";
            }
        }
        /// <summary>
        /// Composition counter
        /// </summary>
        public string CompositionCounter
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // The newer address uses a different data object (ChgAckCnt on LDEV1) rather than
                // NumCmpChg on LPHD1. Code that matches on the trailing segments therefore cannot
                // assume the same names across versions.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LPHD1.NumCmpChg.stVal";
                else
                    return "LD0.LDEV1.ChgAckCnt.stVal";
            }
        }

        ///<summary>
        ///IED-Main Hardware Revision
        ///</summary>
        public string IEDHardwareRevision
        {
            // Constant hardware revision address of the device as a whole; the per-module
            // HwRevision further down is a suffix and is a different thing.
            get { return "LD0.LPHD1.PhyNam.hwRev"; }
        }


        //****************************************************************
        //TYPE CODE
        //****************************************************************

        ///<summary>
        ///IED- type code
        ///</summary>
        public string IEDType
        {
            // Constant, read from the same LPHD1.PhyNam object as the serial number and revisions.
            get { return "LD0.LPHD1.PhyNam.model"; }
        }

        //****************************************************************
        //Production Date of IED
        //****************************************************************

        ///<summary>
        ///Production Date of IED
        ///</summary>
        public string IEDProductionDate
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Before 6.1 the date is in LPHD1.PhyNam, from 6.1 in LDEV1.NamPlt; the attribute
                // eProdDate is the same in both.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LPHD1.PhyNam.eProdDate";
                else
                    return "LD0.LDEV1.NamPlt.eProdDate";
            }
        }

        //****************************************************************
        //IED Serial Number
        //****************************************************************

        ///<summary>
        ///IED Serial Number
        ///</summary>
        public string IEDSerialNumber
        {
            // Constant address for the whole device, not to be confused with SerialNumber in the
            // hardware region, which is a per-module suffix.
            get { return "LD0.LPHD1.PhyNam.serNum"; }
        }

        //****************************************************************
        //IED Software Date
        //****************************************************************

        ///<summary>
        ///IED Software Generation Date
        ///</summary>
        public string IEDSoftwareDate
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Same LPHD1.PhyNam to LDEV1.NamPlt move as the production date and software
                // number.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LPHD1.PhyNam.eSwDate";
                else
                    return "LD0.LDEV1.NamPlt.eSwDate";
            }
        }

        //****************************************************************
        //IED Configuration name
        //****************************************************************

        ///<summary>
        ///IED Configuration Name
        ///</summary>
        public string IEDConfigurationName
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // From 6.1 this goes to LINF1 rather than LDEV1, so the newer configuration-name
                // and software-number addresses sit on different nodes.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LPHD1.PhyNam.eConfName";
                else
                    return "LD0.LINF1.NamPlt.eConfName";
            }
        }
        //****************************************************************
        //IED Software number
        //****************************************************************

        ///<summary>
        ///IED Firmware ID
        ///</summary>
        public string IEDSoftwareNumber
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Same LPHD1-to-LDEV1 move as IEDSoftwareDate; the eSwNum attribute is kept.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LPHD1.PhyNam.eSwNum";
                else
                    return "LD0.LDEV1.NamPlt.eSwNum";
            }
        }



        ///<summary>
        ///Modified Status of IED
        ///</summary>
        public string UnitModsetVal
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Both branches end in UnitMod.setVal and only the node changes, MMSGGIO1 to
                // MMSLPRT1. CommitSettingGroups uses the same node pair.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.MMSGGIO1.UnitMod.setVal";
                else
                    return "LD0.MMSLPRT1.UnitMod.setVal";
            }
        }

        ///<summary>
        ///Local Remote Mode
        ///</summary>
        public string LocalRemModeStatus
        {
            get
            {
                // The one getter whose exception message names its own parameter; the others all
                // share one message text.
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Local Remote mode parameter as Order code version info is not initialized");
                // The only getter here whose addresses start with CTRL rather than LD0. From 6.1
                // the data object also changes, LocRem to LocKeyHMI, while the LLN0 node and stVal
                // stay.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "CTRL.LLN0.LocRem.stVal";
                else
                    return "CTRL.LLN0.LocKeyHMI.stVal";
            }
        }

        ///<summary>
        ///Remote Update Enabled
        ///</summary>
        public string RemoteUpdateEnabled
        {
            get
            {
                // Constant, and does not read the version info; it sits under the GSAL1 node, like
                // the password addresses.
                return "LD0.GSAL1.RemUpdEna.setVal";
            }
        }

        ///<summary>
        ///Commit Setting Groups
        ///</summary>
        public string CommitSettingGroups
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Both branches end in Oper.ctlVal, the command form also used by the reset and
                // clear properties. From 6.1 the data object changes from SGConfMod to SetCnfMod
                // along with the node.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.MMSGGIO1.SGConfMod.Oper.ctlVal";
                else
                    return "LD0.MMSLPRT1.SetCnfMod.Oper.ctlVal";
            }
        }
        
        ///<summary>
        ///Selecting the ACTrecording
        ///</summary>
        public string SelectRecording
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // SelectRecording, ProtectionFunction, FaultNumber and NumberOfFaultRecords all
                // switch from FLTMSTA1 to FLTRFRC1 at 6.1. This property writes the SelRow object
                // through Oper.ctlVal, and NumberOfFaultRecords reads maxVal of that same object.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.FLTMSTA1.SelRow.Oper.ctlVal";
                else
                    return "LD0.FLTRFRC1.SelRow.Oper.ctlVal";
            }
        }

        ///<summary>
        ///Protection function
        ///</summary>        
        public string ProtectionFunction
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Only the node changes between versions; ProFcn.stVal is kept, matching the other
                // fault-record getters.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.FLTMSTA1.ProFcn.stVal";
                else
                    return "LD0.FLTRFRC1.ProFcn.stVal";
            }
        }

        ///<summary>
        ///Fault Number
        ///</summary>
        public string FaultNumber
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Node switches at 6.1 in step with SelectRecording, so the counter and the
                // selector always address the same node for a given version.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.FLTMSTA1.OpCnt.stVal";
                else
                    return "LD0.FLTRFRC1.OpCnt.stVal";
            }
        }

        ///<summary>
        ///Maximum Fault records
        ///</summary>
        public string NumberOfFaultRecords
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Reads the maxVal attribute of the SelRow object whose Oper.ctlVal
                // SelectRecording writes; both names change node together at 6.1.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.FLTMSTA1.SelRow.maxVal";
                else
                    return "LD0.FLTRFRC1.SelRow.maxVal";
            }
        }

        ///<summary>
        ///To reset the ACT recordings
        ///</summary>
        public string ResetFaultRecords
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Besides the node change, the data object is renamed from RecRs to RcdRs at 6.1,
                // so the suffix alone does not stay the same across versions.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.FLTMSTA1.RecRs.Oper.ctlVal";
                else
                    return "LD0.FLTRFRC1.RcdRs.Oper.ctlVal";
            }
        }

        ///<summary>
        ///To reset the Load Profile records
        ///</summary>
        public string ResetLoadProfileRecords
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Follows the same RecRs-to-RcdRs rename as ResetFaultRecords, with the node
                // moving from LDPMSTA1 to LDPRLRC1.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LDPMSTA1.RecRs.Oper.ctlVal";
                else
                    return "LD0.LDPRLRC1.RcdRs.Oper.ctlVal";
            }
        }



        ///<summary>
        ///Remaining Disturbance Records
        ///</summary>
        public string RemainingDisturbanceRecords
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // The DR logical device and RDRE1 node stay; only the data object changes,
                // EMaxNumRcd before 6.1 and RmnRcdCap from 6.1.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "DR.RDRE1.EMaxNumRcd.stVal";
                else
                    return "DR.RDRE1.RmnRcdCap.stVal";
            }
        }

        ///<summary>
        ///IED- Technical key
        ///</summary>
        public string TechnicalKey
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Node and data object stay LPHD1.PhyNam in both branches; only the final
                // attribute changes, eIedName before 6.1 and name from 6.1.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LPHD1.PhyNam.eIedName";
                else
                    return "LD0.LPHD1.PhyNam.name";
            }
        }

        ///<summary>
        ///Disturbance recorder ID
        ///</summary>
        public string DistrurbanceRecorderId
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // The reverse of RedundancyMode: an address exists only below 6.1, and from 6.1
                // the empty string is returned.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "DR.RDRE1.NamPlt.d";
                else
                    return string.Empty;
            }
        }
      
        //***********************************************
        //Sampled Values Phase Voltage A 
        //***********************************************

        ///<summary>
        ///Sampled Values Phase Voltage A 
        ///</summary>
        public string SampledValuePhsAVoltage
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Below 6.1 each phase has its own node (UL1TVTR1, UL2TVTR1, UL3TVTR1) ending in
                // Vol.instMag.i. From 6.1 all phases share SMVLSVM1 and differ only in the channel
                // segment ch1, ch2 or ch3.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.UL1TVTR1.Vol.instMag.i";
                else
                    return "LD0.SMVLSVM1.Beh.ch1";
            }
        }

        //***********************************************
        //Sampled Values Phase Voltage B 
        //***********************************************

        ///<summary>
        ///Sampled Values Phase Voltage B 
        ///</summary>
        public string SampledValuePhsBVoltage
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Second phase in the same scheme: its own UL2TVTR1 node before 6.1, channel ch2
                // of the shared node from 6.1.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.UL2TVTR1.Vol.instMag.i";
                else
                    return "LD0.SMVLSVM1.Beh.ch2";
            }
        }

        //***********************************************
        //Sampled Values Phase Voltage C 
        //***********************************************

        ///<summary>
        ///Sampled Values Phase Voltage C 
        ///</summary>
        public string SampledValuePhsCVoltage
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Third phase: UL3TVTR1 before 6.1, channel ch3 from 6.1.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.UL3TVTR1.Vol.instMag.i";
                else
                    return "LD0.SMVLSVM1.Beh.ch3";
            }
        }
        //***********************************************
        //Sampled Values Phase Voltage N 
        //***********************************************

        ///<summary>
        ///Sampled Values Phase Voltage N 
        ///</summary>
        public string SampledValuePhsNVoltage
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Only the newer layout has this channel, chU0. Below 6.1 a literal "" is
                // returned, which equals string.Empty, so callers can test it the same way as the
                // other unavailable addresses.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "";
                else
                    return "LD0.SMVLSVM1.Beh.chU0";
            }
        }

        ///<summary>
        ///Reset device
        ///</summary>
        public string ResetDevice
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // The command changes both node and data object, RsDev on LPHD1 before 6.1 and
                // WrmStrCmd on LDEV1 from 6.1, while the Oper.ctlVal ending stays.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LPHD1.RsDev.Oper.ctlVal";
                else
                    return "LD0.LDEV1.WrmStrCmd.Oper.ctlVal";
            }
        }

        ///<summary>
        ///Language
        ///</summary>
        public string Language
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Moves from the IHMI1 node to LDEV1 at 6.1, with the data object renamed from
                // Lang to LangSel.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.IHMI1.Lang.setVal";
                else
                    return "LD0.LDEV1.LangSel.setVal";
            }
        }

        ///<summary>
        ///SLD Symbol Format
        ///</summary>
        public string SLDSymbolFormat
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Same IHMI1-to-LDEV1 move as Language, and the data object is renamed from
                // ESldSymFor to SLDSymFrm.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.IHMI1.ESldSymFor.setVal";
                else
                    return "LD0.LDEV1.SLDSymFrm.setVal";
            }
        }

        ///<summary>
        ///Indicates that composition has been changed
        ///</summary>
        public string CompositionChanged
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Reads ChgFlg.stVal. ResetCompositionChanged writes the same ChgFlg object
                // through Oper.ctlVal, and both switch node at the same threshold, so a read and
                // its reset always target the same node.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LPHD1.ChgFlg.stVal";
                else
                    return "LD0.LDEV1.ChgFlg.stVal";
            }
        }

        ///<summary>
        ///Reset composition status
        ///</summary>
        public string ResetCompositionChanged
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Must stay paired with CompositionChanged: same node per version, only the stVal
                // or Oper.ctlVal ending differs.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LPHD1.ChgFlg.Oper.ctlVal";
                else
                    return "LD0.LDEV1.ChgFlg.Oper.ctlVal";
            }
        }

        ///<summary>
        ///Clear indications and LEDs
        ///</summary>
        public string ClearIndicationsAndLEDs
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // The LLN0 node is kept in both versions; only the data object changes, LEDRs1 to
                // IndLEDRs.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LLN0.LEDRs1.Oper.ctlVal";
                else
                    return "LD0.LLN0.IndLEDRs.Oper.ctlVal";
            }
        }

        #region Passwords
        ///<summary>
        ///Viewer Password
        ///</summary>
        public string ViewerPassword
        {
            // These getters return the address a password is written to, not a password. All five
            // are constant across versions and skip the version check.
            get { return "LD0.GSAL1.AuthRem.pwdView"; }
        }

        ///<summary>
        ///Operator Password
        ///</summary>
        public string OperatorPassword
        {
            // Same GSAL1.AuthRem object as the viewer address, ending in pwdOper.
            get { return "LD0.GSAL1.AuthRem.pwdOper"; }
        }

        ///<summary>
        ///Engineer Password
        ///</summary>
        public string EngineerPassword
        {
            // Same object again, ending in pwdEng.
            get { return "LD0.GSAL1.AuthRem.pwdEng"; }
        }

        ///<summary>
        ///Administrator Password
        ///</summary>
        public string AdministratorPassword
        {
            // Same object again, ending in pwdAdmin.
            get { return "LD0.GSAL1.AuthRem.pwdAdmin"; }
        }

        ///<summary>
        ///UAM Password
        ///</summary>
        public string UAMPassword
        {
            // Unlike the four role addresses above, this one uses the AuthPwd data object with
            // pwdChan rather than AuthRem.
            get { return "LD0.GSAL1.AuthPwd.pwdChan"; }
        }
        #endregion Passwords
        ///<summary>
        ///IED - FRONT IP ADRESS
        ///</summary>
        public string FrontPort
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Follows the LLN0-to-LDEV1 move of the other name plate addresses; only the
                // eIpFront attribute sets it apart from RearPort.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LLN0.NamPlt.eIpFront";
                else
                    return "LD0.LDEV1.NamPlt.eIpFront";
            }
        }

        ///<summary>
        ///IED - REAR IP ADRESS
        ///</summary>
        public string RearPort
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Returns exactly the same strings as IPAddress for every version, so the two
                // properties can be used interchangeably.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LLN0.NamPlt.eIp";
                else
                    return "LD0.LDEV1.NamPlt.eIp";
            }
        }

        ///<summary>
        ///IED-Main Product Version String
        ///</summary>
        public string ProductVersion
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Empty below 6.1, like RedundancyMode; from 6.1 it is the eDevRev attribute on
                // LINF1.NamPlt.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return string.Empty;
                else
                    return "LD0.LINF1.NamPlt.eDevRev";
            }
        }

        ///<summary>
        ///Daylight Saving Time Parameters
        ///</summary>
        public string[] DstParameters
        {
            // In the newer array the positions are 0 TmOfsTmm, 1 TmOfsDT, 2 to 5 the DT hour,
            // minute, day and month, 6 to 9 the ST hour, minute, day and month, 10 TmUseDT, and 11
            // and 12 the DT and ST weekdays.
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // The two branches differ in length and in what each position means: 6 addresses
                // below 6.1 and 13 from 6.1. A caller indexing by position must therefore know
                // which version produced the array. Each call builds a new array, so a caller may
                // change it without affecting later calls.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return new string[] {// LD0
                                              "LD0.LPHD1.PhyNam.tmOffset",
                                              // Time&Sync
                                              "LD0.IHMI1.LocClk.timeSpring",
                                              "LD0.IHMI1.LocClk.dateSpring",
                                              "LD0.IHMI1.LocClk.offsetSpring",
                                              "LD0.IHMI1.LocClk.timeAutumn",
                                              "LD0.IHMI1.LocClk.dateAutumn"
                                        };
                else
                    return new string[] {// LD0
                                              "LD0.GNRLLTIM1.TmOfsTmm.setVal",
                                              "LD0.GNRLLTIM1.TmOfsDT.setVal",
                                              "LD0.GNRLLTIM1.NamPlt.hrDT",
                                              "LD0.GNRLLTIM1.NamPlt.mnDT",
                                              "LD0.GNRLLTIM1.NamPlt.dayDT",
                                              "LD0.GNRLLTIM1.NamPlt.monthDT",
                                              "LD0.GNRLLTIM1.NamPlt.hrST",
                                              "LD0.GNRLLTIM1.NamPlt.mnST",
                                              "LD0.GNRLLTIM1.NamPlt.dayST",
                                              "LD0.GNRLLTIM1.NamPlt.monthST",
                                              "LD0.GNRLLTIM1.TmUseDT.setVal",
                                              "LD0.GNRLLTIM1.NamPlt.weekDayDT",
                                              "LD0.GNRLLTIM1.NamPlt.weekDayST"
                                              };
            }
        }

        /// <summary>
        /// Parameters in LD0, for reading main hw module inventory info
        /// </summary>
        public string[] LctMainHardwareInfoSource
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Returns two node paths without a data object. The second, LD0.IHMI1, is the same
                // in both versions; only the first changes, from LPHD1 to LINF1.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return new string[2] { "LD0.LPHD1", "LD0.IHMI1" };
                else
                    return new string[2] { "LD0.LINF1", "LD0.IHMI1" };
            }
        }
        #region HWInfo
        ///<summary>
        ///Get hardware article number
        ///</summary>
        /// <remarks>Configurable composition object prefix needs to be added before parameter</remarks>
        public string ArticleNumber
        {
            // The hardware getters return only a suffix starting with a dot, and the caller puts
            // the module object name in front. For example, an object named X gives
            // X.CardNam.model from 6.1.
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // The object segment changes from EEName to CardNam. For this property alone the
                // attribute changes too, eArtNum to model; the other hardware suffixes keep their
                // attribute.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return ".EEName.eArtNum";
                else
                    return ".CardNam.model";
            }
        }

        ///<summary>
        /// Get firmware revision of configurable composition object
        ///</summary>
        /// <remarks>Configurable composition object needs to be added before parameter</remarks>
        public string FirmwareRevision
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Keeps the swRev attribute; only EEName becomes CardNam at 6.1.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return ".EEName.swRev";
                else
                    return ".CardNam.swRev";
            }
        }

        ///<summary>
        /// Get manufacturing date of configurable composition object
        ///</summary>
        /// <remarks>Configurable composition object needs to be added before parameter</remarks>
        public string ManufacturingDate
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Same EEName-to-CardNam switch, keeping eManDate.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return ".EEName.eManDate";
                else
                    return ".CardNam.eManDate";
            }
        }

        ///<summary>
        /// Get hardware revision of configurable composition object
        ///</summary>
        /// <remarks>Configurable composition object needs to be added before parameter</remarks>
        public string HwRevision
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Same switch, keeping hwRev; this is per module, unlike the whole-device
                // IEDHardwareRevision.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return ".EEName.hwRev";
                else
                    return ".CardNam.hwRev";
            }
        }

        ///<summary>
        /// Get serial number of configurable composition object
        ///</summary>
        /// <remarks>Configurable composition object needs to be added before parameter</remarks>
        public string SerialNumber
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Same switch, keeping serNum; this is per module, unlike the whole-device
                // IEDSerialNumber.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return ".EEName.serNum";
                else
                    return ".CardNam.serNum";
            }
        }

        ///<summary>
        /// Get test date of configurable composition object
        ///</summary>
        /// <remarks>Configurable composition object needs to be added before parameter</remarks>
        public string TestDate
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Same switch, keeping eTestDate.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return ".EEName.eTestDate";
                else
                    return ".CardNam.eTestDate";
            }
        }

        ///<summary>
        /// Get tester ID of configurable composition object
        ///</summary>
        /// <remarks>Configurable composition object needs to be added before parameter</remarks>
        public string TesterID
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Same switch, keeping eTesterId; the last of the suffix getters.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return ".EEName.eTesterId";
                else
                    return ".CardNam.eTesterId";
            }
        }
        #endregion HWInfo
                
        //IED-  MAC ADRESS
        public string MacAddress
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Before 6.1 the address is in LPHD1.PhyNam, like most older device identity
                // addresses; from 6.1 it is in LDEV1.NamPlt.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LPHD1.PhyNam.eMacAddr";
                else
                    return "LD0.LDEV1.NamPlt.eMacAddr";
            }
        }

        ///<summary>
        ///Event list clear parameter
        ///</summary>
        public string EventsClear
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // IHMI1 before 6.1, LDEV1 from 6.1, with the command object renamed from EvClr to
                // EvtLstClr.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.IHMI1.EvClr.Oper.ctlVal";
                else
                    return "LD0.LDEV1.EvtLstClr.Oper.ctlVal";
            }
        }
        /// <summary>
        /// Secondary bootloader version
        /// </summary>
        public string SecondaryBootloader
        {
            // Constant and version-independent, yet it uses the LINF1 node, which otherwise
            // appears here only in the 6.1-and-later branches.
            get { return "LD0.LINF1.NamPlt.eScyLodRev"; }
        }

        ///<summary>
        ///Restricted Earth Fault - High Operate
        ///</summary>
        public string HighOperate
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Three tiers instead of two. IEDVersion 5.9 gets LNPDIF1 with setVal; 6.0 or
                // 6.0.4 gets LNHPDIF1 with setVal; 6.1 or later gets LNHPDIF1 with setMag.f. The
                // checks must stay in ascending order, because testing 6.1 first would send 5.9 to
                // the middle branch.
                if (ocvi.IEDVersion < new Version(6, 0))
                    return "LD0.LNPDIF1.HiSet.setVal";
                else if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LNHPDIF1.HiSet.setVal";
                else
                    return "LD0.LNHPDIF1.HiSet.setMag.f";
            }
        }

        ///<summary>
        ///Restricted Earth Fault - Low Operate
        ///</summary>
        public string LowOperate
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Same three tiers as HighOperate: LNPDIF1 below 6.0, LNLPDIF1 with setVal from
                // 6.0, LNLPDIF1 with setMag.f from 6.1.
                if (ocvi.IEDVersion < new Version(6, 0))
                    return "LD0.LNPDIF1.LoSet.setVal";
                else if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.LNLPDIF1.LoSet.setVal";
                else
                    return "LD0.LNLPDIF1.LoSet.setMag.f";
            }
        }

        ///<summary>
        ///Restricted Earth Fault - Differential High Operate
        ///</summary>
        public string HighOperateRET
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Two tiers only. Before 6.1, TR2PDIF1 with setVal; from 6.1 the node becomes
                // TR2HPDIF1 and the attribute setMag.f.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.TR2PDIF1.HiSet.setVal";
                else
                    return "LD0.TR2HPDIF1.HiSet.setMag.f";
            }
        }

        ///<summary>
        ///Restricted Earth Fault - Differential Low Operate
        ///</summary>
        public string LowOperateRET
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Node TR2PDIF1 becomes TR2LPDIF1 at 6.1 and the attribute changes from setVal to
                // setMag.f.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.TR2PDIF1.LoSet.setVal";
                else
                    return "LD0.TR2LPDIF1.LoSet.setMag.f";
            }
        }

        ///<summary>
        ///Restricted Earth Fault - Slope at Section 2
        ///</summary>
        public string SlopeSec2RET
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Ends in setMag.f in both branches; only the node changes, to TR2LPDIF1, the node
                // LowOperateRET uses from 6.1.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.TR2PDIF1.SpeScn2.setMag.f";
                else
                    return "LD0.TR2LPDIF1.SpeScn2.setMag.f";
            }
        }

        ///<summary>
        ///Restricted Earth Fault - Slope at Section 3
        ///</summary>
        public string SlopeSec3RET
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Same node switch as SlopeSec2RET, with SpeScn3 as the data object.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.TR2PDIF1.SpeScn3.setMag.f";
                else
                    return "LD0.TR2LPDIF1.SpeScn3.setMag.f";
            }
        }

        ///<summary>
        ///Restricted Earth Fault - End of Section 2
        ///</summary>
        public string EndSec2RET
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Same node switch again, with EndScn2 as the data object.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.TR2PDIF1.EndScn2.setMag.f";
                else
                    return "LD0.TR2LPDIF1.EndScn2.setMag.f";
            }
        }

        ///<summary>
        ///Line Differential Protection - High Operate
        ///</summary>
        public string HighOperateREM
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Node MPDIF1 before 6.1, MHPDIF1 from 6.1, with setVal becoming setMag.f.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.MPDIF1.HiSet.setVal";
                else
                    return "LD0.MHPDIF1.HiSet.setMag.f";
            }
        }

        ///<summary>
        ///Line Differential Protection - Low Operate
        ///</summary>
        public string LowOperateREM
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Node MPDIF1 becomes MLPDIF1 at 6.1, with setVal becoming setMag.f.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.MPDIF1.LoSet.setVal";
                else
                    return "LD0.MLPDIF1.LoSet.setMag.f";
            }
        }

        ///<summary>
        ///Line Differential Protection - Slope at Section 2
        ///</summary>
        public string SlopeSec2REM
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Attribute setMag.f in both branches; only the node changes, to MLPDIF1.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.MPDIF1.SpeScn2.setMag.f";
                else
                    return "LD0.MLPDIF1.SpeScn2.setMag.f";
            }
        }

        ///<summary>
        ///Line Differential Protection - Slope at Section 3
        ///</summary>
        public string SlopeSec3REM
        {
            get
            {
                // Unlike SlopeSec3RET, which has an address in both branches, this getter has one
                // only from 6.1.
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // For versions below 6.1 there is no section-3 slope address, so this returns the
                // empty string that marks "not available".
                if (ocvi.IEDVersion < new Version(6, 1))
                    return string.Empty;
                else
                    return "LD0.MLPDIF1.SpeScn3.setMag.f";
            }
        }

        ///<summary>
        ///Line Differential Protection - End of Section 1
        ///</summary>
        public string EndSec1REM
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Node MPDIF1 before 6.1, MLPDIF1 from 6.1, with EndScn1.setMag.f kept.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.MPDIF1.EndScn1.setMag.f";
                else
                    return "LD0.MLPDIF1.EndScn1.setMag.f";
            }
        }

        /// <summary>
        /// Line Differential Protection - End of Section 2
        /// </summary>
        public string EndSec2REM
        {
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Same node switch as EndSec1REM, with EndScn2 as the data object.
                if (ocvi.IEDVersion < new Version(6, 1))
                    return "LD0.MPDIF1.EndScn2.setMag.f";
                else
                    return "LD0.MLPDIF1.EndScn2.setMag.f";
            }
        }

        ///<summary>
        ///Names of disturbance recordings present in device
        ///</summary>
        public string[] DisturbanceRecordDescriptions
        {
            // Each array holds 76 entries: indexes 0 to 11 are RADR1 to RADR12 and indexes 12 to
            // 75 are RBDR1 to RBDR64, so RBDRn sits at index n + 11. The declared size must match
            // the number of initialisers or the code does not compile.
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // This test is at most 6.0, not below 6.1. System.Version treats a missing build
                // number as lower than 0, so 6.0 gets the EChNum/EInput list while 6.0.0 and 6.0.3
                // already get the ChSigSel/BinInSt list.
                if (ocvi.IEDVersion <= new Version(6, 0))
                    return new string[76]{"DR.RADR1.EChNum.d",
                        "DR.RADR2.EChNum.d",
                        "DR.RADR3.EChNum.d",
                        "DR.RADR4.EChNum.d",
                        "DR.RADR5.EChNum.d",
                        "DR.RADR6.EChNum.d",
                        "DR.RADR7.EChNum.d",
                        "DR.RADR8.EChNum.d",
                        "DR.RADR9.EChNum.d",
                        "DR.RADR10.EChNum.d",
                        "DR.RADR11.EChNum.d",
                        "DR.RADR12.EChNum.d",
                        "DR.RBDR1.EInput.d",
                        "DR.RBDR2.EInput.d",
                        "DR.RBDR3.EInput.d",
                        "DR.RBDR4.EInput.d",
                        "DR.RBDR5.EInput.d",
                        "DR.RBDR6.EInput.d",
                        "DR.RBDR7.EInput.d",
                        "DR.RBDR8.EInput.d",
                        "DR.RBDR9.EInput.d",
                        "DR.RBDR10.EInput.d",
                        "DR.RBDR11.EInput.d",
                        "DR.RBDR12.EInput.d",
                        "DR.RBDR13.EInput.d",
                        "DR.RBDR14.EInput.d",
                        "DR.RBDR15.EInput.d",
                        "DR.RBDR16.EInput.d",
                        "DR.RBDR17.EInput.d",
                        "DR.RBDR18.EInput.d",
                        "DR.RBDR19.EInput.d",
                        "DR.RBDR20.EInput.d",
                        "DR.RBDR21.EInput.d",
                        "DR.RBDR22.EInput.d",
                        "DR.RBDR23.EInput.d",
                        "DR.RBDR24.EInput.d",
                        "DR.RBDR25.EInput.d",
                        "DR.RBDR26.EInput.d",
                        "DR.RBDR27.EInput.d",
                        "DR.RBDR28.EInput.d",
                        "DR.RBDR29.EInput.d",
                        "DR.RBDR30.EInput.d",
                        "DR.RBDR31.EInput.d",
                        "DR.RBDR32.EInput.d",
                        "DR.RBDR33.EInput.d",
                        "DR.RBDR34.EInput.d",
                        "DR.RBDR35.EInput.d",
                        "DR.RBDR36.EInput.d",
                        "DR.RBDR37.EInput.d",
                        "DR.RBDR38.EInput.d",
                        "DR.RBDR39.EInput.d",
                        "DR.RBDR40.EInput.d",
                        "DR.RBDR41.EInput.d",
                        "DR.RBDR42.EInput.d",
                        "DR.RBDR43.EInput.d",
                        "DR.RBDR44.EInput.d",
                        "DR.RBDR45.EInput.d",
                        "DR.RBDR46.EInput.d",
                        "DR.RBDR47.EInput.d",
                        "DR.RBDR48.EInput.d",
                        "DR.RBDR49.EInput.d",
                        "DR.RBDR50.EInput.d",
                        "DR.RBDR51.EInput.d",
                        "DR.RBDR52.EInput.d",
                        "DR.RBDR53.EInput.d",
                        "DR.RBDR54.EInput.d",
                        "DR.RBDR55.EInput.d",
                        "DR.RBDR56.EInput.d",
                        "DR.RBDR57.EInput.d",
                        "DR.RBDR58.EInput.d",
                        "DR.RBDR59.EInput.d",
                        "DR.RBDR60.EInput.d",
                        "DR.RBDR61.EInput.d",
                        "DR.RBDR62.EInput.d",
                        "DR.RBDR63.EInput.d",
                        "DR.RBDR64.EInput.d"
                        };
                else
                    return new string[76]{"DR.RADR1.ChSigSel.d",
                        "DR.RADR2.ChSigSel.d",
                        "DR.RADR3.ChSigSel.d",
                        "DR.RADR4.ChSigSel.d",
                        "DR.RADR5.ChSigSel.d",
                        "DR.RADR6.ChSigSel.d",
                        "DR.RADR7.ChSigSel.d",
                        "DR.RADR8.ChSigSel.d",
                        "DR.RADR9.ChSigSel.d",
                        "DR.RADR10.ChSigSel.d",
                        "DR.RADR11.ChSigSel.d",
                        "DR.RADR12.ChSigSel.d",
                        "DR.RBDR1.BinInSt.d",
                        "DR.RBDR2.BinInSt.d",
                        "DR.RBDR3.BinInSt.d",
                        "DR.RBDR4.BinInSt.d",
                        "DR.RBDR5.BinInSt.d",
                        "DR.RBDR6.BinInSt.d",
                        "DR.RBDR7.BinInSt.d",
                        "DR.RBDR8.BinInSt.d",
                        "DR.RBDR9.BinInSt.d",
                        "DR.RBDR10.BinInSt.d",
                        "DR.RBDR11.BinInSt.d",
                        "DR.RBDR12.BinInSt.d",
                        "DR.RBDR13.BinInSt.d",
                        "DR.RBDR14.BinInSt.d",
                        "DR.RBDR15.BinInSt.d",
                        "DR.RBDR16.BinInSt.d",
                        "DR.RBDR17.BinInSt.d",
                        "DR.RBDR18.BinInSt.d",
                        "DR.RBDR19.BinInSt.d",
                        "DR.RBDR20.BinInSt.d",
                        "DR.RBDR21.BinInSt.d",
                        "DR.RBDR22.BinInSt.d",
                        "DR.RBDR23.BinInSt.d",
                        "DR.RBDR24.BinInSt.d",
                        "DR.RBDR25.BinInSt.d",
                        "DR.RBDR26.BinInSt.d",
                        "DR.RBDR27.BinInSt.d",
                        "DR.RBDR28.BinInSt.d",
                        "DR.RBDR29.BinInSt.d",
                        "DR.RBDR30.BinInSt.d",
                        "DR.RBDR31.BinInSt.d",
                        "DR.RBDR32.BinInSt.d",
                        "DR.RBDR33.BinInSt.d",
                        "DR.RBDR34.BinInSt.d",
                        "DR.RBDR35.BinInSt.d",
                        "DR.RBDR36.BinInSt.d",
                        "DR.RBDR37.BinInSt.d",
                        "DR.RBDR38.BinInSt.d",
                        "DR.RBDR39.BinInSt.d",
                        "DR.RBDR40.BinInSt.d",
                        "DR.RBDR41.BinInSt.d",
                        "DR.RBDR42.BinInSt.d",
                        "DR.RBDR43.BinInSt.d",
                        "DR.RBDR44.BinInSt.d",
                        "DR.RBDR45.BinInSt.d",
                        "DR.RBDR46.BinInSt.d",
                        "DR.RBDR47.BinInSt.d",
                        "DR.RBDR48.BinInSt.d",
                        "DR.RBDR49.BinInSt.d",
                        "DR.RBDR50.BinInSt.d",
                        "DR.RBDR51.BinInSt.d",
                        "DR.RBDR52.BinInSt.d",
                        "DR.RBDR53.BinInSt.d",
                        "DR.RBDR54.BinInSt.d",
                        "DR.RBDR55.BinInSt.d",
                        "DR.RBDR56.BinInSt.d",
                        "DR.RBDR57.BinInSt.d",
                        "DR.RBDR58.BinInSt.d",
                        "DR.RBDR59.BinInSt.d",
                        "DR.RBDR60.BinInSt.d",
                        "DR.RBDR61.BinInSt.d",
                        "DR.RBDR62.BinInSt.d",
                        "DR.RBDR63.BinInSt.d",
                        "DR.RBDR64.BinInSt.d"
                        };
            }
        }

        ///<summary>
        ///Names of SPC indications in correct order
        ///'?' used to replace the number of the composition
        ///</summary>
        public string[] SPCDescriptions
        {
            // Index i holds SPCSO(i + 1) for i from 0 to 15. The question mark in the node name is
            // a placeholder the caller replaces; replacing it with 2 gives LD0.SPCGAPC2.SPCSO1.d
            // for the first entry from the newer list.
            get
            {
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // Same at-most-6.0 test as DisturbanceRecordDescriptions: 6.0 returns the SPCGGIO
                // names, while 6.0.1 or 6.1 return the SPCGAPC names. Both arrays have 16 entries
                // in the same order.
                if (ocvi.IEDVersion <= new Version(6, 0))
                    //1-8
                    return new string[16] { "LD0.SPCGGIO?.SPCSO1.d",
                                "LD0.SPCGGIO?.SPCSO2.d",
                                "LD0.SPCGGIO?.SPCSO3.d",
                                "LD0.SPCGGIO?.SPCSO4.d",
                                "LD0.SPCGGIO?.SPCSO5.d",
                                "LD0.SPCGGIO?.SPCSO6.d",
                                "LD0.SPCGGIO?.SPCSO7.d",
                                "LD0.SPCGGIO?.SPCSO8.d",
                                "LD0.SPCGGIO?.SPCSO9.d",
                                "LD0.SPCGGIO?.SPCSO10.d",
                                "LD0.SPCGGIO?.SPCSO11.d",
                                "LD0.SPCGGIO?.SPCSO12.d",
                                "LD0.SPCGGIO?.SPCSO13.d",
                                "LD0.SPCGGIO?.SPCSO14.d",
                                "LD0.SPCGGIO?.SPCSO15.d",
                                "LD0.SPCGGIO?.SPCSO16.d"
                                };
                else
                    return new string[16] { "LD0.SPCGAPC?.SPCSO1.d",
                                "LD0.SPCGAPC?.SPCSO2.d",
                                "LD0.SPCGAPC?.SPCSO3.d",
                                "LD0.SPCGAPC?.SPCSO4.d",
                                "LD0.SPCGAPC?.SPCSO5.d",
                                "LD0.SPCGAPC?.SPCSO6.d",
                                "LD0.SPCGAPC?.SPCSO7.d",
                                "LD0.SPCGAPC?.SPCSO8.d",
                                "LD0.SPCGAPC?.SPCSO9.d",
                                "LD0.SPCGAPC?.SPCSO10.d",
                                "LD0.SPCGAPC?.SPCSO11.d",
                                "LD0.SPCGAPC?.SPCSO12.d",
                                "LD0.SPCGAPC?.SPCSO13.d",
                                "LD0.SPCGAPC?.SPCSO14.d",
                                "LD0.SPCGAPC?.SPCSO15.d",
                                "LD0.SPCGAPC?.SPCSO16.d"
                                };
            }
        }

        ///<summary>
        ///Names of LEDs in correct order
        ///</summary>
        public string[] LEDDescriptions
        {
            // Each array has 11 entries, with index i naming LED i + 1. The node is fixed at
            // LEDGGIO1 and has no placeholder, unlike SPCDescriptions.
            get
            {
                // Three tiers. IEDVersion 4.0 gets SPCSO names; 4.0.1, 5.2 or 6.0 get ISCSO names;
                // 6.0.1 or 6.1 get LEDSt names, because under System.Version a version with a
                // build number is above the same version without one.
                if (ocvi == null)
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                // 1-11
                if (ocvi.IEDVersion <= new Version(4, 0))
                    return new string[11] { "LD0.LEDGGIO1.SPCSO1.d",
                                "LD0.LEDGGIO1.SPCSO2.d",
                                "LD0.LEDGGIO1.SPCSO3.d",
                                "LD0.LEDGGIO1.SPCSO4.d",
                                "LD0.LEDGGIO1.SPCSO5.d",
                                "LD0.LEDGGIO1.SPCSO6.d",
                                "LD0.LEDGGIO1.SPCSO7.d",
                                "LD0.LEDGGIO1.SPCSO8.d",
                                "LD0.LEDGGIO1.SPCSO9.d",
                                "LD0.LEDGGIO1.SPCSO10.d",
                                "LD0.LEDGGIO1.SPCSO11.d" };
                else if (ocvi.IEDVersion <= new Version(6, 0))
                    return new string[11] { "LD0.LEDGGIO1.ISCSO1.d",
                                "LD0.LEDGGIO1.ISCSO2.d",
                                "LD0.LEDGGIO1.ISCSO3.d",
                                "LD0.LEDGGIO1.ISCSO4.d",
                                "LD0.LEDGGIO1.ISCSO5.d",
                                "LD0.LEDGGIO1.ISCSO6.d",
                                "LD0.LEDGGIO1.ISCSO7.d",
                                "LD0.LEDGGIO1.ISCSO8.d",
                                "LD0.LEDGGIO1.ISCSO9.d",
                                "LD0.LEDGGIO1.ISCSO10.d",
                                "LD0.LEDGGIO1.ISCSO11.d" };
                else
                    return new string[11] { "LD0.LEDGGIO1.LEDSt1.d",
                                "LD0.LEDGGIO1.LEDSt2.d",
                                "LD0.LEDGGIO1.LEDSt3.d",
                                "LD0.LEDGGIO1.LEDSt4.d",
                                "LD0.LEDGGIO1.LEDSt5.d",
                                "LD0.LEDGGIO1.LEDSt6.d",
                                "LD0.LEDGGIO1.LEDSt7.d",
                                "LD0.LEDGGIO1.LEDSt8.d",
                                "LD0.LEDGGIO1.LEDSt9.d",
                                "LD0.LEDGGIO1.LEDSt10.d",
                                "LD0.LEDGGIO1.LEDSt11.d" };
            }
        }

    }
}
