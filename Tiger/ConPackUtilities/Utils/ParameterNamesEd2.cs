/*
 * Maps each named device parameter of the IParameterNames contract to a fixed dot-separated path
 * string, so that all paths live in one class and can be changed together. Scalar properties
 * return string literals. Array properties build and return a new array on every read, so a caller
 * that edits its copy affects no later caller. The only state is the order code version info
 * passed to the constructor. Only the disturbance-record, SPC and LED description getters read it:
 * they throw MemberAccessException while it is null, and every other property works either way.
 */
using System;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Interfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils
{
    /// <summary>
    /// Contains all names of parameters used.
    /// Provides an possibility to change the name of all parameters in the same time.
    /// </summary>
    class ParameterNamesEd2 : IParameterNames
    {
        /// <summary>
        /// Set once in the constructor and never reassigned here. A null value is accepted at
        /// construction and only surfaces later, when one of the three description-list getters
        /// throws.
        /// </summary>
        private OrderCodeVersionInfo ocvi;

        /// <summary>
        /// Constructor, takes the order code version info that must be set before the description lists are accessed.
        /// </summary>
        /// <param name="ocvi"></param>
        public ParameterNamesEd2(OrderCodeVersionInfo ocvi)
        {
            // No null check is made here, so constructing with null succeeds and the failure is
            // deferred to the first read of DisturbanceRecordDescriptions, SPCDescriptions or
            // LEDDescriptions.
            this.ocvi = ocvi;
        }

        /// <summary>
        /// Each scalar property returns the same literal on every call and reads no instance state,
        /// so all of them are usable even when the order code version info was null.
        /// </summary>
        public string DebugParam { get { return "LD0.LLN0.FcnSt.setVal"; } }
        public string IPAddress { get { return "LD0.LDEV1.IPAddr.setVal"; } }
        public string IPSubnet { get { return "LD0.LDEV1.IPAddrSubNtw.setVal"; } }
        public string IPGateway  { get { return "LD0.LDEV1.IPAddrGtw.setVal"; } }
        public string SNTPPrimaryIPAddress { get { return "LD0.GNRLLTMS1.IPAddrSNTP1.setVal"; } }
        public string SNTPSecondaryIPAddress { get { return "LD0.GNRLLTMS1.IPAddrSNTP2.setVal"; } }
        public string OrderCode { get { return "LD0.LDEV1.OrdrNum.stVal"; } }
        public string IEDSoftwareRevision { get { return "LD0.LPHD1.PhyNam.swRev"; } }
        /// <summary>
        /// Returns an empty string instead of a path, as DistrurbanceRecorderId and TesterID below
        /// also do.
        /// </summary>
        public string OrderCategory { get { return string.Empty; } }
        public string BayName { get { return "LD0.LINF1.BayNam.setVal"; } }
        public string RedundancyMode { get { return "LD0.RCHLCCH1.RedCfg.setVal"; } }
        public string CompositionCounter { get { return "LD0.LDEV1.ChgAckCnt.stVal"; } }
        public string IEDHardwareRevision { get { return "LD0.LPHD1.PhyNam.hwRev"; } }
        public string IEDType { get { return "LD0.LPHD1.PhyNam.model"; } }
        /// <summary>
        /// Shares the prefix LD0.LDEV1.OrdrNum with OrderCode, differing only in the last segment
        /// (.t versus .stVal); IEDSoftwareDate and IEDSoftwareNumber pair the same way under
        /// LD0.LDEV1.SwrNum.
        /// </summary>
        public string IEDProductionDate { get { return "LD0.LDEV1.OrdrNum.t"; } }
        public string IEDSerialNumber { get { return "LD0.LPHD1.PhyNam.serNum"; } }
        public string IEDSoftwareDate { get { return "LD0.LDEV1.SwrNum.t"; } }
        public string IEDConfigurationName { get { return "LD0.LINF1.CfgNam.setVal"; } }
        public string IEDSoftwareNumber { get { return "LD0.LDEV1.SwrNum.stVal"; } }
        public string UnitModsetVal { get { return "LD0.MMSLPRT1.UnitMod.setVal"; } }
        /// <summary>
        /// Most paths start with LD0, but this one starts with CTRL, and
        /// RemainingDisturbanceRecords below starts with DR.
        /// </summary>
        public string LocalRemModeStatus { get { return "CTRL.LLN0.LocKeyHMI.stVal"; } }
        public string RemoteUpdateEnabled { get { return "LD0.GSAL1.RemUpdEna.setVal"; } }
        public string CommitSettingGroups { get { return "LD0.MMSLPRT1.SetCnfMod.Oper.ctlVal"; } }
        public string SelectRecording { get { return "LD0.FLTRFRC1.SelRow.Oper.ctlVal"; } }
        public string ProtectionFunction { get { return "LD0.FLTRFRC1.ProFcn.stVal"; } }
        public string FaultNumber { get { return "LD0.FLTRFRC1.OpCnt.stVal"; } }
        public string NumberOfFaultRecords { get { return "LD0.FLTRFRC1.SelRow.maxVal"; } }
        public string ResetFaultRecords { get { return "LD0.FLTRFRC1.RcdRs.Oper.ctlVal"; } }
        public string ResetLoadProfileRecords { get { return "LD0.LDPRLRC1.RcdRs.Oper.ctlVal"; } }
        public string RemainingDisturbanceRecords { get { return "DR.RDRE1.RmnRcdCap.stVal"; } }
        public string TechnicalKey { get { return "LD0.LPHD1.PhyNam.name"; } }
        public string DistrurbanceRecorderId { get { return string.Empty; } }
        /// <summary>
        /// The four paths share LD0.SMVLSVS1.Beh and differ only in the final channel segment: ch1,
        /// ch2 and ch3 for phases A to C, and chU0 for N.
        /// </summary>
        public string SampledValuePhsAVoltage { get { return "LD0.SMVLSVS1.Beh.ch1"; } }
        public string SampledValuePhsBVoltage { get { return "LD0.SMVLSVS1.Beh.ch2"; } }
        public string SampledValuePhsCVoltage { get { return "LD0.SMVLSVS1.Beh.ch3"; } }
        public string SampledValuePhsNVoltage { get { return "LD0.SMVLSVS1.Beh.chU0"; } }
        public string ResetDevice { get { return "LD0.LDEV1.WrmStrCmd.Oper.ctlVal"; } }
        public string Language { get { return "LD0.LDEV1.LangSel.setVal"; } }
        public string SLDSymbolFormat { get { return "LD0.LDEV1.SLDSymFrm.setVal"; } }
        public string CompositionChanged { get { return "LD0.LDEV1.ChgFlg.stVal"; } }
        /// <summary>
        /// Shares the prefix LD0.LDEV1.ChgFlg with CompositionChanged; one ends in .Oper.ctlVal and
        /// the other in .stVal.
        /// </summary>
        public string ResetCompositionChanged { get { return "LD0.LDEV1.ChgFlg.Oper.ctlVal"; } }
        public string ClearIndicationsAndLEDs { get { return "LD0.LLN0.IndLEDRs.Oper.ctlVal"; } }
        /// <summary>
        /// These five properties return path strings that name password parameters, not password
        /// values.
        /// </summary>
        public string ViewerPassword { get { return "LD0.GSAL1.AuthRemVw.setVal"; } }
        public string OperatorPassword { get { return "LD0.GSAL1.AuthRemOpr.setVal"; } }
        public string EngineerPassword { get { return "LD0.GSAL1.AuthRemEng.setVal"; } }
        public string AdministratorPassword { get { return "LD0.GSAL1.AuthRemAdm.setVal"; } }
        public string UAMPassword { get { return "LD0.GSAL1.AuthPwdChg.setVal"; } }
        public string FrontPort { get { return "LD0.LDEV1.IPAddrFrt.setVal"; } }
        /// <summary>
        /// Returns the same literal as IPAddress. The two are separate literals, so editing one
        /// leaves the other unchanged, and both must be edited if they are to stay equal.
        /// </summary>
        public string RearPort { get { return "LD0.LDEV1.IPAddr.setVal"; } }
        public string ProductVersion { get { return "LD0.LINF1.DevRev.setVal"; } }

        /// <summary>
        /// Thirteen paths, all under LD0.GNRLLTIM1. Callers receive them in array order, so
        /// inserting or reordering entries shifts the index of every later one.
        /// </summary>
        public string[] DstParameters
        {
            get
            {
                // Index 0 is TmOfsTmm, 1 is TmOfsDT, 2 to 5 are the TmChgDT hr, mn, day and month
                // entries, 6 to 9 are the same for TmChgST, and 10 is TmUseDT. The two weekDay
                // entries sit last at 11 and 12, not beside their groups.
                return new string[] {"LD0.GNRLLTIM1.TmOfsTmm.setVal",
                                     "LD0.GNRLLTIM1.TmOfsDT.setVal",
                                     "LD0.GNRLLTIM1.TmChgDT.setCal.hr",
                                     "LD0.GNRLLTIM1.TmChgDT.setCal.mn",
                                     "LD0.GNRLLTIM1.TmChgDT.setCal.day",
                                     "LD0.GNRLLTIM1.TmChgDT.setCal.month",
                                     "LD0.GNRLLTIM1.TmChgST.setCal.hr",
                                     "LD0.GNRLLTIM1.TmChgST.setCal.mn",
                                     "LD0.GNRLLTIM1.TmChgST.setCal.day",
                                     "LD0.GNRLLTIM1.TmChgST.setCal.month",
                                     "LD0.GNRLLTIM1.TmUseDT.setVal",
                                     "LD0.GNRLLTIM1.TmChgDT.setCal.weekDay",
                                     "LD0.GNRLLTIM1.TmChgST.setCal.weekDay" };
            }
        }
        /// <summary>
        /// Two prefixes, each without a trailing dot, that pair with the dot-led suffixes that
        /// follow.
        /// </summary>
        public string[] LctMainHardwareInfoSource { get { return new string[] { "LD0.LINF1", "LD0.IHMI1" }; } }
        /// <summary>
        /// The six properties from here to TestDate return suffixes beginning with a dot rather
        /// than full paths, and TesterID returns an empty string. Appending a suffix to a prefix
        /// from LctMainHardwareInfoSource gives a full path, e.g. "LD0.LINF1" + ".CardNam.model" =
        /// "LD0.LINF1.CardNam.model".
        /// </summary>
        public string ArticleNumber { get { return ".CardNam.model"; } }
        public string FirmwareRevision { get { return ".CardNam.swRev"; } }
        public string ManufacturingDate { get { return ".HwId.t"; } }
        public string HwRevision { get { return ".CardNam.hwRev"; } }
        public string SerialNumber { get { return ".CardNam.serNum"; } }
        public string TestDate { get { return ".TestStaId.t"; } }
        public string TesterID { get { return string.Empty; } }
        public string MacAddress { get { return "LD0.LDEV1.Mac1.setVal"; } }
        public string EventsClear { get { return "LD0.LDEV1.EvtLstClr.Oper.ctlVal"; } }
        public string SecondaryBootloader { get { return "LD0.LINF1.ScyLodRev.setVal"; } }
        /// <summary>
        /// These thirteen settings all end in .setMag.f. Each group's high-operate path sits under
        /// an HPDIF node (LNHPDIF1, TR2HPDIF1, MHPDIF1), and its low, slope and end paths sit under
        /// the matching LPDIF node.
        /// </summary>
        public string HighOperate { get { return "LD0.LNHPDIF1.HiSet.setMag.f"; } }
        public string LowOperate { get { return "LD0.LNLPDIF1.LoSet.setMag.f"; } }
        public string HighOperateRET { get { return "LD0.TR2HPDIF1.HiSet.setMag.f"; } }
        public string LowOperateRET { get { return "LD0.TR2LPDIF1.LoSet.setMag.f"; } }
        /// <summary>
        /// The RET group has slope paths for sections 2 and 3 but an end path only for section 2,
        /// while the REM group below has end paths for both section 1 and section 2.
        /// </summary>
        public string SlopeSec2RET { get { return "LD0.TR2LPDIF1.SpeScn2.setMag.f"; } }
        public string SlopeSec3RET { get { return "LD0.TR2LPDIF1.SpeScn3.setMag.f"; } }
        public string EndSec2RET { get { return "LD0.TR2LPDIF1.EndScn2.setMag.f"; } }
        public string HighOperateREM { get { return "LD0.MHPDIF1.HiSet.setMag.f"; } }
        public string LowOperateREM { get { return "LD0.MLPDIF1.LoSet.setMag.f"; } }
        public string SlopeSec2REM { get { return "LD0.MLPDIF1.SpeScn2.setMag.f"; } }
        public string SlopeSec3REM { get { return "LD0.MLPDIF1.SpeScn3.setMag.f"; } }
        public string EndSec1REM { get { return "LD0.MLPDIF1.EndScn1.setMag.f"; } }
        public string EndSec2REM { get { return "LD0.MLPDIF1.EndScn2.setMag.f"; } }

        /// <summary>
        /// Holds 76 entries: 12 RADR paths ending in ChSigSel.d, then 64 RBDR paths ending in
        /// BinInSt.d, each numbered from 1. Zero-based index i is RADR(i+1) for i &lt; 12 and
        /// RBDR(i-11) otherwise, so index 12 is DR.RBDR1.BinInSt.d and index 75 is
        /// DR.RBDR64.BinInSt.d.
        /// </summary>
        public string[] DisturbanceRecordDescriptions 
        {
            get
            {
                // Makes a non-null order code version info a precondition. The check runs on every
                // read rather than being cached, and the same check and message appear in
                // SPCDescriptions and LEDDescriptions.
                if (ocvi == null)
                {
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                }
                // The returned paths do not depend on the order code version info's contents, only
                // on its being non-null.
                return new string[]
                {
                    "DR.RADR1.ChSigSel.d",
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

        /// <summary>
        /// Sixteen paths, SPCSO1 to SPCSO16 in order, each containing the literal segment
        /// "SPCGAPC?" with its question mark. Index i holds SPCSO(i+1), e.g. index 15 is
        /// LD0.SPCGAPC?.SPCSO16.dU.
        /// </summary>
        public string[] SPCDescriptions
        {
            get {

                // Same null guard as DisturbanceRecordDescriptions: reading this before a non-null
                // order code version info is supplied throws MemberAccessException.
                if (ocvi == null)
                {
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                }
                return new string[]
                {
                    "LD0.SPCGAPC?.SPCSO1.dU",
                    "LD0.SPCGAPC?.SPCSO2.dU",
                    "LD0.SPCGAPC?.SPCSO3.dU",
                    "LD0.SPCGAPC?.SPCSO4.dU",
                    "LD0.SPCGAPC?.SPCSO5.dU",
                    "LD0.SPCGAPC?.SPCSO6.dU",
                    "LD0.SPCGAPC?.SPCSO7.dU",
                    "LD0.SPCGAPC?.SPCSO8.dU",
                    "LD0.SPCGAPC?.SPCSO9.dU",
                    "LD0.SPCGAPC?.SPCSO10.dU",
                    "LD0.SPCGAPC?.SPCSO11.dU",
                    "LD0.SPCGAPC?.SPCSO12.dU",
                    "LD0.SPCGAPC?.SPCSO13.dU",
                    "LD0.SPCGAPC?.SPCSO14.dU",
                    "LD0.SPCGAPC?.SPCSO15.dU",
                    "LD0.SPCGAPC?.SPCSO16.dU"
                };
            }
        }

        /// <summary>
        /// Eleven paths, LEDSt1 to LEDSt11 under LD0.LEDGGIO1, all ending in .dU like the SPC list.
        /// Index i holds LEDSt(i+1), e.g. index 10 is LD0.LEDGGIO1.LEDSt11.dU.
        /// </summary>
        public string[] LEDDescriptions
        {
            get {

                // Third copy of the guard, so changing the precondition means changing all three
                // getters together.
                if (ocvi == null)
                {
                    throw new MemberAccessException("Cannot access Bay Name as Order code version info is not initialized");
                }
                // Built fresh on each read, so a caller may change the returned array without
                // altering what the next read returns.
                return new string[]
                {
                    "LD0.LEDGGIO1.LEDSt1.dU",
                    "LD0.LEDGGIO1.LEDSt2.dU",
                    "LD0.LEDGGIO1.LEDSt3.dU",
                    "LD0.LEDGGIO1.LEDSt4.dU",
                    "LD0.LEDGGIO1.LEDSt5.dU",
                    "LD0.LEDGGIO1.LEDSt6.dU",
                    "LD0.LEDGGIO1.LEDSt7.dU",
                    "LD0.LEDGGIO1.LEDSt8.dU",
                    "LD0.LEDGGIO1.LEDSt9.dU",
                    "LD0.LEDGGIO1.LEDSt10.dU",
                    "LD0.LEDGGIO1.LEDSt11.dU"
                };
            }
        }
    }
}
