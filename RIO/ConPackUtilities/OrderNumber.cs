/*
 * Builds and decodes an order code made of 39 selectable slots. The slots are a power supply 2
 * trio, a power supply 1 trio, a communication module trio and ten position trios, each trio being
 * a main, HW and SW choice. Each slot is an int index into its own ArrayList of
 * OrderDisplayValuePair options. parse walks the slots in that fixed order and joins the chosen
 * Value strings, writing "-" for any slot whose list is null or whose index is out of range. Set
 * goes the other way, matching each character of an incoming code against the option lists with
 * GetSelectedComboIndex. InitOptions fills the main and rule lists from XML, and each index setter
 * re-runs parse so the cached code in _OrderNumber follows every change.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
    public partial class OrderNumber
    {
        #region Private members
        /// <summary>
        /// Cached order code. It holds the string passed to an accepted Set call, or the last
        /// result of parse from Get or an index setter. InitOptions resets the indices without
        /// refreshing it, so it can lag until the next Get or setter call.
        /// </summary>
        private string   _OrderNumber;
        /// <summary>
        /// Selected index into asPowerSupply2; the other main indices below follow the same
        /// pattern. A value of -1 (no match in Set), or one at or beyond the list's Count, is
        /// written as "-" by parse.
        /// </summary>
        private int      _powerSupply2;
        private int      _powerSupply1;
        private int      _communicationModule;
        private int      _position1;
        private int      _position2;
        private int      _position3;
        private int      _position4;
        private int      _position5;
        private int      _position6;
        private int      _position7;
        private int      _position8;
        private int      _position9;
        private int      _position10;
        /// <summary>
        /// HW indices, each paired with the asHW list of the same name and written as the second
        /// piece of its trio.
        /// </summary>
        private int      _hwPowerSupply2;
        private int      _hwPowerSupply1;
        private int      _hwCommunicationModule;
        private int      _hwPosition1;
        private int      _hwPosition2;
        private int      _hwPosition3;
        private int      _hwPosition4;
        private int      _hwPosition5;
        private int      _hwPosition6;
        private int      _hwPosition7;
        private int      _hwPosition8;
        private int      _hwPosition9;
        private int      _hwPosition10;
        /// <summary>
        /// SW indices, each paired with the asSW list of the same name and written as the third
        /// piece of its trio.
        /// </summary>
        private int      _swPowerSupply2;
        private int      _swPowerSupply1;
        private int      _swCommunicationModule;
        private int      _swPosition1;
        private int      _swPosition2;
        private int      _swPosition3;
        private int      _swPosition4;
        private int      _swPosition5;
        private int      _swPosition6;
        private int      _swPosition7;
        private int      _swPosition8;
        private int      _swPosition9;
        private int      _swPosition10;

        /// <summary>
        /// Rule values are only stored and returned by their properties. parse does not read them,
        /// and setting them does not rebuild the code.
        /// </summary>
        private int      _powerSupplyRule;
        private int      _commModRule;
        private int      _positionRule;
        #endregion

        /// <summary>
        /// Main option lists. Every item must be an OrderDisplayValuePair, since parse casts each
        /// entry and GetSelectedComboIndex iterates them as that type; an item of another type
        /// throws InvalidCastException. InitOptions assigns new lists from the XML reader over
        /// these fields.
        /// </summary>
        public ArrayList asPowerSupply2             = new ArrayList();
        public ArrayList asPowerSupply1             = new ArrayList();
        public ArrayList asCommunicationModule      = new ArrayList();
        public ArrayList asPosition1                = new ArrayList();
        public ArrayList asPosition2                = new ArrayList();
        public ArrayList asPosition3                = new ArrayList();
        public ArrayList asPosition4                = new ArrayList();
        public ArrayList asPosition5                = new ArrayList();
        public ArrayList asPosition6                = new ArrayList();
        public ArrayList asPosition7                = new ArrayList();
        public ArrayList asPosition8                = new ArrayList();
        public ArrayList asPosition9                = new ArrayList();
        public ArrayList asPosition10               = new ArrayList();
        /// <summary>
        /// Application type lists are loaded by InitOptions but take no part in parse or Set.
        /// </summary>
        public ArrayList asApplicationTypes         = new ArrayList();
        public ArrayList asManageTypes              = new ArrayList();
        public ArrayList asApplicationTypePositions = new ArrayList();

        /// <summary>
        /// HW and SW option lists start empty, and InitOptions does not reload them. Unless filled
        /// elsewhere, index 0 fails the Count check, so parse writes "-" for each of these 26
        /// slots.
        /// </summary>
        public ArrayList asHWPowerSupply2               = new ArrayList();
        public ArrayList asHWPowerSupply1               = new ArrayList();
        public ArrayList asHWCommunicationModule        = new ArrayList();
        public ArrayList asHWPosition1                  = new ArrayList();
        public ArrayList asHWPosition2                  = new ArrayList();
        public ArrayList asHWPosition3                  = new ArrayList();
        public ArrayList asHWPosition4                  = new ArrayList();
        public ArrayList asHWPosition5                  = new ArrayList();
        public ArrayList asHWPosition6                  = new ArrayList();
        public ArrayList asHWPosition7                  = new ArrayList();
        public ArrayList asHWPosition8                  = new ArrayList();
        public ArrayList asHWPosition9                  = new ArrayList();
        public ArrayList asHWPosition10                 = new ArrayList();
        public ArrayList asSWPowerSupply2               = new ArrayList();
        public ArrayList asSWPowerSupply1               = new ArrayList();
        public ArrayList asSWCommunicationModule        = new ArrayList();
        public ArrayList asSWPosition1                  = new ArrayList();
        public ArrayList asSWPosition2                  = new ArrayList();
        public ArrayList asSWPosition3                  = new ArrayList();
        public ArrayList asSWPosition4                  = new ArrayList();
        public ArrayList asSWPosition5                  = new ArrayList();
        public ArrayList asSWPosition6                  = new ArrayList();
        public ArrayList asSWPosition7                  = new ArrayList();
        public ArrayList asSWPosition8                  = new ArrayList();
        public ArrayList asSWPosition9                  = new ArrayList();
        public ArrayList asSWPosition10                 = new ArrayList();

        /// <summary>
        /// Rule lists stay null until InitOptions reads them.
        /// </summary>
        public ArrayList asPowerSupplyRule = null;
        public ArrayList asCommModRule = null;
        public ArrayList asPositionRule = null;

        private ArrayList _asIedTypePlusCodes = new ArrayList();

        /// <summary>
        /// This three-dash marker is not read by parse, which writes a single "-" for each unset
        /// slot.
        /// </summary>
        private string MODULE_NOT_CONFIGURED = "---";

        public string[] v_ProductTypes = { "Uninitialized" };

        public List<ProductTypeCodeData> l_ProductTypeCodes = null;
        private System.Xml.XmlDocument xDoc_ProductTypeCodePage = null;
        private System.Collections.Hashtable resources_ProductTypeCodePage = null;
        

        #region Construction
        /// <summary>
        /// Starts with an empty cached code and every index at 0. No option lists are loaded, so a
        /// Get straight after construction finds every list empty (index 0 is not below Count 0)
        /// and returns 39 dashes.
        /// </summary>
        public OrderNumber()
        {
            _OrderNumber = string.Empty;
            _powerSupply2 = 0;
            _powerSupply1 = 0;
            _communicationModule = 0;
            _position1 = 0;
            _position2 = 0;
            _position3 = 0;
            _position4 = 0;
            _position5 = 0;
            _position6 = 0;
            _position7 = 0;
            _position8 = 0;
            _position9 = 0;
            _position10 = 0;
            _hwPowerSupply2 = 0;
            _hwPowerSupply1 = 0;
            _hwCommunicationModule = 0;
            _hwPosition1 = 0;
            _hwPosition2 = 0;
            _hwPosition3 = 0;
            _hwPosition4 = 0;
            _hwPosition5 = 0;
            _hwPosition6 = 0;
            _hwPosition7 = 0;
            _hwPosition8 = 0;
            _hwPosition9 = 0;
            _hwPosition10 = 0;
            _swPowerSupply2 = 0;
            _swPowerSupply1 = 0;
            _swCommunicationModule = 0;
            _swPosition1 = 0;
            _swPosition2 = 0;
            _swPosition3 = 0;
            _swPosition4 = 0;
            _swPosition5 = 0;
            _swPosition6 = 0;
            _swPosition7 = 0;
            _swPosition8 = 0;
            _swPosition9 = 0;
            _swPosition10 = 0;
        }
        #endregion

        #region Access & Evaluate
        /// <summary>
        /// Rebuilds the code from the current indices and lists instead of trusting the cache. The
        /// result therefore also reflects lists replaced by InitOptions or by direct writes to the
        /// public ArrayList fields.
        /// </summary>
        public string Get()
        {
            _OrderNumber = parse();
            // Returns the string just cached, so repeated calls with no change in between give
            // equal results.
            return _OrderNumber;
        }

        /// <summary>
        /// Linear search for the first option whose Value equals strName, ignoring case under
        /// invariant culture rules; it returns that option's zero-based position. With values
        /// "A","B","C" and strName "b" it returns 1; with "Z" it returns -1. The ref parameter is
        /// only read, never reassigned. Iterating a null list throws NullReferenceException.
        /// </summary>
        public int GetSelectedComboIndex(ref ArrayList comboList, string strName)
        {
            int index = 0;
            foreach (OrderDisplayValuePair od in comboList)
            {
                // With duplicate values the earlier entry wins, because the method returns on the
                // first match.
                if (od.Value.Equals(strName, StringComparison.InvariantCultureIgnoreCase ))
                {
                    return index;
                }
                index++;
            }
            // Reached only when no item matched, including on an empty list. Callers store this -1
            // as the slot's index.
            return -1;
        }

        /// <summary>
        /// Decodes a code string into indices, one character per slot, in the same order parse
        /// writes them. A string whose length differs from ConPackUtilitiesRIO.ORDER_CODE_LENGTH is
        /// ignored entirely, leaving the cache and every index unchanged. A character that matches
        /// no option stores -1, which parse later renders as "-".
        /// </summary>
        public void Set(string OrderNumber)
        {
            if (OrderNumber.Length == ConPackUtilitiesRIO.ORDER_CODE_LENGTH)
            {
                // The cache takes the input as given rather than a re-parse. It can differ from
                // what Get later returns, for example when a character matches no option and
                // becomes "-".
                _OrderNumber = OrderNumber;
                // Offsets 0-2 hold the power supply 2 trio: main, HW, SW.
                _powerSupply2 = GetSelectedComboIndex(ref asPowerSupply2, OrderNumber.Substring(0, 1));
                // When asHWPowerSupply2 is null this slot keeps its previous index, since foreach
                // over a null list would throw NullReferenceException.
                if (asHWPowerSupply2 != null)
                    _hwPowerSupply2 = GetSelectedComboIndex(ref asHWPowerSupply2, OrderNumber.Substring(1, 1));
                if (asSWPowerSupply2 != null)
                    _swPowerSupply2 = GetSelectedComboIndex(ref asSWPowerSupply2, OrderNumber.Substring(2, 1));

                // Offsets 3-5 hold the power supply 1 trio. These three calls have no null guard,
                // so each list must be non-null here.
                _powerSupply1 = GetSelectedComboIndex(ref asPowerSupply1, OrderNumber.Substring(3, 1));
                _hwPowerSupply1 = GetSelectedComboIndex(ref asHWPowerSupply1, OrderNumber.Substring(4, 1));
                _swPowerSupply1 = GetSelectedComboIndex(ref asSWPowerSupply1, OrderNumber.Substring(5, 1));

                // Offsets 6-8 hold the communication module trio, also read without null guards.
                _communicationModule = GetSelectedComboIndex(ref asCommunicationModule, OrderNumber.Substring(6, 1));
                _hwCommunicationModule = GetSelectedComboIndex(ref asHWCommunicationModule, OrderNumber.Substring(7, 1));
                _swCommunicationModule = GetSelectedComboIndex(ref asSWCommunicationModule, OrderNumber.Substring(8, 1));

                // Position n starts at offset 9 + 3 × (n - 1), with HW at the next offset and SW
                // at the one after. For position 4 that gives offsets 18, 19 and 20.
                _position1 = GetSelectedComboIndex(ref asPosition1, OrderNumber.Substring(9, 1));
                if (asHWPosition1 != null)
                    _hwPosition1 = GetSelectedComboIndex(ref asHWPosition1, OrderNumber.Substring(10, 1));
                if (asHWPosition1 != null)
                    _swPosition1 = GetSelectedComboIndex(ref asSWPosition1, OrderNumber.Substring(11, 1));

                _position2 = GetSelectedComboIndex(ref asPosition2, OrderNumber.Substring(12, 1));
                if (asHWPosition2 != null)
                    _hwPosition2 = GetSelectedComboIndex(ref asHWPosition2, OrderNumber.Substring(13, 1));
                if (asHWPosition2 != null)
                    _swPosition2 = GetSelectedComboIndex(ref asSWPosition2, OrderNumber.Substring(14, 1));

                _position3 = GetSelectedComboIndex(ref asPosition3, OrderNumber.Substring(15, 1));
                if (asHWPosition3 != null)
                    _hwPosition3 = GetSelectedComboIndex(ref asHWPosition3, OrderNumber.Substring(16, 1));
                if (asHWPosition3 != null)
                    _swPosition3 = GetSelectedComboIndex(ref asSWPosition3, OrderNumber.Substring(17, 1));

                _position4 = GetSelectedComboIndex(ref asPosition4, OrderNumber.Substring(18, 1));
                if (asHWPosition4 != null)
                    _hwPosition4 = GetSelectedComboIndex(ref asHWPosition4, OrderNumber.Substring(19, 1));
                if (asHWPosition4 != null)
                    _swPosition4 = GetSelectedComboIndex(ref asSWPosition4, OrderNumber.Substring(20, 1));

                _position5 = GetSelectedComboIndex(ref asPosition5, OrderNumber.Substring(21, 1));
                if (asHWPosition5 != null)
                    _hwPosition5 = GetSelectedComboIndex(ref asHWPosition5, OrderNumber.Substring(22, 1));
                if (asHWPosition5 != null)
                    _swPosition5 = GetSelectedComboIndex(ref asSWPosition5, OrderNumber.Substring(23, 1));

                _position6 = GetSelectedComboIndex(ref asPosition6, OrderNumber.Substring(24, 1));
                if (asHWPosition6 != null)
                    _hwPosition6 = GetSelectedComboIndex(ref asHWPosition6, OrderNumber.Substring(25, 1));
                if (asHWPosition6 != null)
                    _swPosition6 = GetSelectedComboIndex(ref asSWPosition6, OrderNumber.Substring(26, 1));

                _position7 = GetSelectedComboIndex(ref asPosition7, OrderNumber.Substring(27, 1));
                if (asHWPosition7 != null)
                    _hwPosition7 = GetSelectedComboIndex(ref asHWPosition7, OrderNumber.Substring(28, 1));
                if (asHWPosition7 != null)
                    _swPosition7 = GetSelectedComboIndex(ref asSWPosition7, OrderNumber.Substring(29, 1));

                _position8 = GetSelectedComboIndex(ref asPosition8, OrderNumber.Substring(30, 1));
                if (asHWPosition8 != null)
                    _hwPosition8 = GetSelectedComboIndex(ref asHWPosition8, OrderNumber.Substring(31, 1));
                if (asHWPosition8 != null)
                    _swPosition8 = GetSelectedComboIndex(ref asSWPosition8, OrderNumber.Substring(32, 1));

                _position9 = GetSelectedComboIndex(ref asPosition9, OrderNumber.Substring(33, 1));
                if (asHWPosition9 != null)
                    _hwPosition9 = GetSelectedComboIndex(ref asHWPosition9, OrderNumber.Substring(34, 1));
                if (asHWPosition9 != null)
                    _swPosition9 = GetSelectedComboIndex(ref asSWPosition9, OrderNumber.Substring(35, 1));

                // Position 10 takes offsets 36-38, the last characters read. Substring(38, 1)
                // needs at least 39 characters, otherwise it throws ArgumentOutOfRangeException.
                _position10 = GetSelectedComboIndex(ref asPosition10, OrderNumber.Substring(36, 1));
                if (asHWPosition10 != null)
                    _hwPosition10 = GetSelectedComboIndex(ref asHWPosition10, OrderNumber.Substring(37, 1));
                if (asHWPosition10 != null)
                    _swPosition10 = GetSelectedComboIndex(ref asSWPosition10, OrderNumber.Substring(38, 1));

            }
        }

        /// <summary>
        /// Cuts the string into consecutive 3-character pieces; the loop's i++ plus the i += 2
        /// inside advance i by 3 each pass. "ABCDEF" yields "ABC" and "DEF", and an empty string
        /// yields an empty list. If the length is not a multiple of 3, the last Substring runs past
        /// the end and throws ArgumentOutOfRangeException. The ref parameter is only read.
        /// </summary>
        public List<string> splitOrderCode(ref string t_OrderCode)
        {
            List<string> codeParts = new List<string>();
            for (int i = 0; i < t_OrderCode.Length; i++)
            {
                codeParts.Add(t_OrderCode.Substring(i, 3));
                i += 2;
            }
            return codeParts;
        }
        #endregion


        #region 
        /// <summary>
        /// Joins one piece per slot in fixed order: main, HW and SW for power supply 2, power
        /// supply 1, the communication module and positions 1-10, 39 pieces in all. Each piece is
        /// the chosen option's Value, or "-" when the list is null or the index is negative or at
        /// least Count, so no list is indexed out of range. With asPowerSupply2 holding "A" and
        /// "B", index 1 gives "B" as the first piece, while index 2 or -1 gives "-".
        /// </summary>
        private string parse()
        {
            string orderString = "";

            // The bounds test runs before the cast, so an index left at -1 by Set never reaches
            // the list indexer.
            if (asPowerSupply2 != null && _powerSupply2 < asPowerSupply2.Count && _powerSupply2 >= 0 )
                orderString += ((OrderDisplayValuePair)asPowerSupply2[_powerSupply2]).Value;
            else
                orderString += "-";

            // Second piece: the HW choice for power supply 2. It is also "-" while
            // asHWPowerSupply2 is still the empty list it starts as.
            if (asHWPowerSupply2 != null && _hwPowerSupply2 < asHWPowerSupply2.Count && _hwPowerSupply2 >= 0)
                orderString += ((OrderDisplayValuePair)asHWPowerSupply2[_hwPowerSupply2]).Value;
            else
                orderString += "-";

            // Third piece: the SW choice for power supply 2.
            if (asSWPowerSupply2 != null && _swPowerSupply2 < asSWPowerSupply2.Count && _swPowerSupply2 >= 0)
                orderString += ((OrderDisplayValuePair)asSWPowerSupply2[_swPowerSupply2]).Value;
            else
                orderString += "-";

            // Pieces 4-6 are the power supply 1 trio, matching offsets 3-5 read by Set.
            if (asPowerSupply1 != null && _powerSupply1 < asPowerSupply1.Count && _powerSupply1 >= 0)
                orderString += ((OrderDisplayValuePair)asPowerSupply1[_powerSupply1]).Value;
            else
                orderString += "-";

            if (asHWPowerSupply1 != null && _hwPowerSupply1 < asHWPowerSupply1.Count && _hwPowerSupply1 >= 0)
                orderString += ((OrderDisplayValuePair)asHWPowerSupply1[_hwPowerSupply1]).Value;
            else
                orderString += "-";

            if (asSWPowerSupply1 != null && _swPowerSupply1 < asSWPowerSupply1.Count && _swPowerSupply1 >= 0)
                orderString += ((OrderDisplayValuePair)asSWPowerSupply1[_swPowerSupply1]).Value;
            else
                orderString += "-";

            // Pieces 7-9 are the communication module trio.
            if (asCommunicationModule != null && _communicationModule < asCommunicationModule.Count && _communicationModule >= 0)
                orderString += ((OrderDisplayValuePair)asCommunicationModule[_communicationModule]).Value;
            else
                orderString += "-";

            if ((asHWCommunicationModule != null) && (_hwCommunicationModule < asHWCommunicationModule.Count) && (_hwCommunicationModule >= 0))
                orderString += ((OrderDisplayValuePair)asHWCommunicationModule[_hwCommunicationModule]).Value;
            else
                orderString += "-";

            if ((asSWCommunicationModule != null) && (_swCommunicationModule < asSWCommunicationModule.Count) && (_swCommunicationModule >= 0))
                orderString += ((OrderDisplayValuePair)asSWCommunicationModule[_swCommunicationModule]).Value;
            else
                orderString += "-";

            // From here each position contributes a main, HW and SW piece, in the order Set reads
            // them.
            if ((asPosition1 != null) && _position1 < asPosition1.Count && _position1 >= 0)
                orderString += ((OrderDisplayValuePair)asPosition1[_position1]).Value;
            else
                orderString += "-";

            if (asHWPosition1 != null && _hwPosition1 < asHWPosition1.Count && _hwPosition1 >= 0)
                orderString += ((OrderDisplayValuePair)asHWPosition1[_hwPosition1]).Value;
            else
                orderString += "-";

            if (asSWPosition1 != null && _swPosition1 < asSWPosition1.Count && _swPosition1 >= 0)
                orderString += ((OrderDisplayValuePair)asSWPosition1[_swPosition1]).Value;
            else
                orderString += "-";

            // Pieces 13-15 are the position 2 trio.
            if (asPosition2 != null && _position2 < asPosition2.Count && _position2 >= 0)
                orderString += ((OrderDisplayValuePair)asPosition2[_position2]).Value;
            else
                orderString += "-";

            if (asHWPosition2 != null && _hwPosition2 < asHWPosition2.Count && _hwPosition2 >= 0)
                orderString += ((OrderDisplayValuePair)asHWPosition2[_hwPosition2]).Value;
            else
                orderString += "-";

            if (asSWPosition2 != null && _swPosition2 < asSWPosition2.Count && _swPosition2 >= 0)
                orderString += ((OrderDisplayValuePair)asSWPosition2[_swPosition2]).Value;
            else
                orderString += "-";

            if (asPosition3 != null && _position3 < asPosition3.Count && _position3 >= 0)
                orderString += ((OrderDisplayValuePair)asPosition3[_position3]).Value;
            else
                orderString += "-";

            if (asHWPosition3 != null && _hwPosition3 < asHWPosition3.Count && _hwPosition3 >= 0)
                orderString += ((OrderDisplayValuePair)asHWPosition3[_hwPosition3]).Value;
            else
                orderString += "-";

            if (asSWPosition3 != null && _swPosition3 < asSWPosition3.Count && _swPosition3 >= 0)
                orderString += ((OrderDisplayValuePair)asSWPosition3[_swPosition3]).Value;
            else
                orderString += "-";

            if (asPosition4 != null && _position4 < asPosition4.Count && _position4 >= 0)
                orderString += ((OrderDisplayValuePair)asPosition4[_position4]).Value;
            else
                orderString += "-";

            if (asHWPosition4 != null && _hwPosition4 < asHWPosition4.Count && _hwPosition4 >= 0)
                orderString += ((OrderDisplayValuePair)asHWPosition4[_hwPosition4]).Value;
            else
                orderString += "-";

            if (asSWPosition4 != null && _swPosition4 < asSWPosition4.Count && _swPosition4 >= 0)
                orderString += ((OrderDisplayValuePair)asSWPosition4[_swPosition4]).Value;
            else
                orderString += "-";

            if (asPosition5 != null && _position5 < asPosition5.Count && _position5 >= 0)
                orderString += ((OrderDisplayValuePair)asPosition5[_position5]).Value;
            else
                orderString += "-";

            if (asHWPosition5 != null && _hwPosition5 < asHWPosition5.Count && _hwPosition5 >= 0)
                orderString += ((OrderDisplayValuePair)asHWPosition5[_hwPosition5]).Value;
            else
                orderString += "-";

            if (asSWPosition5 != null && _swPosition5 < asSWPosition5.Count && _swPosition5 >= 0)
                orderString += ((OrderDisplayValuePair)asSWPosition5[_swPosition5]).Value;
            else
                orderString += "-";

            // Pieces 25-27 are the position 6 trio; in general, position n's main piece is number
            // 3n + 7.
            if (asPosition6 != null && _position6 < asPosition6.Count && _position6 >= 0)
                orderString += ((OrderDisplayValuePair)asPosition6[_position6]).Value;
            else
                orderString += "-";

            if (asHWPosition6 != null && _hwPosition6 < asHWPosition6.Count && _hwPosition6 >= 0)
                orderString += ((OrderDisplayValuePair)asHWPosition6[_hwPosition6]).Value;
            else
                orderString += "-";

            if (asSWPosition6 != null && _swPosition6 < asSWPosition6.Count && _swPosition6 >= 0)
                orderString += ((OrderDisplayValuePair)asSWPosition6[_swPosition6]).Value;
            else
                orderString += "-";

            if (asPosition7 != null && _position7 < asPosition7.Count && _position7 >= 0)
                orderString += ((OrderDisplayValuePair)asPosition7[_position7]).Value;
            else
                orderString += "-";

            if (asHWPosition7 != null && _hwPosition7 < asHWPosition7.Count && _hwPosition7 >= 0)
                orderString += ((OrderDisplayValuePair)asHWPosition7[_hwPosition7]).Value;
            else
                orderString += "-";

            if (asSWPosition7 != null && _swPosition7 < asSWPosition7.Count && _swPosition7 >= 0)
                orderString += ((OrderDisplayValuePair)asSWPosition7[_swPosition7]).Value;
            else
                orderString += "-";

            if (asPosition8 != null && _position8 < asPosition8.Count && _position8 >= 0)
                orderString += ((OrderDisplayValuePair)asPosition8[_position8]).Value;
            else
                orderString += "-";

            if (asHWPosition8 != null && _hwPosition8 < asHWPosition8.Count && _hwPosition8 >= 0)
                orderString += ((OrderDisplayValuePair)asHWPosition8[_hwPosition8]).Value;
            else
                orderString += "-";

            if (asSWPosition8 != null && _swPosition8 < asSWPosition8.Count && _swPosition8 >= 0)
                orderString += ((OrderDisplayValuePair)asSWPosition8[_swPosition8]).Value;
            else
                orderString += "-";

            if (asPosition9 != null && _position9 < asPosition9.Count && _position9 >= 0)
                orderString += ((OrderDisplayValuePair)asPosition9[_position9]).Value;
            else
                orderString += "-";

            if (asHWPosition9 != null && _hwPosition9 < asHWPosition9.Count && _hwPosition9 >= 0)
                orderString += ((OrderDisplayValuePair)asHWPosition9[_hwPosition9]).Value;
            else
                orderString += "-";

            if (asSWPosition9 != null && _swPosition9 < asSWPosition9.Count && _swPosition9 >= 0)
                orderString += ((OrderDisplayValuePair)asSWPosition9[_swPosition9]).Value;
            else
                orderString += "-";

            // Pieces 37-39 close the code with the position 10 trio.
            if (asPosition10 != null && _position10 < asPosition10.Count && _position10 >= 0)
                orderString += ((OrderDisplayValuePair)asPosition10[_position10]).Value;
            else
                orderString += "-";

            if (asHWPosition10 != null && _hwPosition10 < asHWPosition10.Count && _hwPosition10 >= 0)
                orderString += ((OrderDisplayValuePair)asHWPosition10[_hwPosition10]).Value;
            else
                orderString += "-";
            
            if (asSWPosition10 != null && _swPosition10 < asSWPosition10.Count && _swPosition10 >= 0)
                orderString += ((OrderDisplayValuePair)asSWPosition10[_swPosition10]).Value;
            else
                orderString += "-";
            
            // The result is not cached here; Get and the index setters store it in _OrderNumber.
            return orderString;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Setting an index stores it without range checks, so an out-of-range value is kept and
        /// shows as "-" in the code. All 39 index properties follow this pattern.
        /// </summary>
        public int PowerSupply2
        {
            set
            {
                _powerSupply2 = value;
                // Rebuilding here keeps _OrderNumber in step with the indices; without it the
                // cache would hold the code from before the change.
                _OrderNumber = parse();
            }
            get
            {
                return _powerSupply2;
            }
        }
        /// <summary>
        /// Index into asHWPowerSupply2; its piece is the second in the code.
        /// </summary>
        public int HWPowerSupply2
        {
            set
            {
                _hwPowerSupply2 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _hwPowerSupply2;
            }
        }
        /// <summary>
        /// Index into asSWPowerSupply2; its piece is the third in the code.
        /// </summary>
        public int SWPowerSupply2
        {
            set
            {
                _swPowerSupply2 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _swPowerSupply2;
            }
        }
        /// <summary>
        /// Index into asPowerSupply1; its piece is the fourth in the code, at offset 3 when Set
        /// decodes it.
        /// </summary>
        public int PowerSupply1
        {
            set
            {
                _powerSupply1 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _powerSupply1;
            }
        }
        public int HWPowerSupply1
        {
            set
            {
                _hwPowerSupply1 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _hwPowerSupply1;
            }
        }
        public int SWPowerSupply1
        {
            set
            {
                _swPowerSupply1 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _swPowerSupply1;
            }
        }
        /// <summary>
        /// Index into asCommunicationModule; setting it refreshes the seventh piece of the code.
        /// </summary>
        public int CommunicationModule
        {
            set
            {
                _communicationModule = value;
                _OrderNumber = parse();
            }
            get
            {
                return _communicationModule;
            }
        }
        public int HWCommunicationModule
        {
            set
            {
                _hwCommunicationModule = value;
                _OrderNumber = parse();
            }
            get
            {
                return _hwCommunicationModule;
            }
        }
        public int SWCommunicationModule
        {
            set
            {
                _swCommunicationModule = value;
                _OrderNumber = parse();
            }
            get
            {
                return _swCommunicationModule;
            }
        }
        /// <summary>
        /// Index into asPosition1, whose piece is the tenth in the code and sits at offset 9 when
        /// Set decodes it.
        /// </summary>
        public int Position1
        {
            set
            {
                _position1 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _position1;
            }
        }
        public int HWPosition1
        {
            set
            {
                _hwPosition1 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _hwPosition1;
            }
        }
        public int SWPosition1
        {
            set
            {
                _swPosition1 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _swPosition1;
            }
        }
        public int Position2
        {
            set
            {
                _position2 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _position2;
            }
        }
        public int HWPosition2
        {
            set
            {
                _hwPosition2 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _hwPosition2;
            }
        }
        public int SWPosition2
        {
            set
            {
                _swPosition2 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _swPosition2;
            }
        }
        public int Position3
        {
            set
            {
                _position3 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _position3;
            }
        }
        public int HWPosition3
        {
            set
            {
                _hwPosition3 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _hwPosition3;
            }
        }
        public int SWPosition3
        {
            set
            {
                _swPosition3 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _swPosition3;
            }
        }
        public int Position4
        {
            set
            {
                _position4 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _position4;
            }
        }
        public int HWPosition4
        {
            set
            {
                _hwPosition4 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _hwPosition4;
            }
        }
        public int SWPosition4
        {
            set
            {
                _swPosition4 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _swPosition4;
            }
        }
        public int Position5
        {
            set
            {
                _position5 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _position5;
            }
        }
        public int HWPosition5
        {
            set
            {
                _hwPosition5 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _hwPosition5;
            }
        }
        public int SWPosition5
        {
            set
            {
                _swPosition5 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _swPosition5;
            }
        }
        public int Position6
        {
            set
            {
                _position6 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _position6;
            }
        }
        public int HWPosition6
        {
            set
            {
                _hwPosition6 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _hwPosition6;
            }
        }
        public int SWPosition6
        {
            set
            {
                _swPosition6 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _swPosition6;
            }
        }
        public int Position7
        {
            set
            {
                _position7 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _position7;
            }
        }
        public int HWPosition7
        {
            set
            {
                _hwPosition7 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _hwPosition7;
            }
        }
        public int SWPosition7
        {
            set
            {
                _swPosition7 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _swPosition7;
            }
        }
        public int Position8
        {
            set
            {
                _position8 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _position8;
            }
        }
        public int HWPosition8
        {
            set
            {
                _hwPosition8 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _hwPosition8;
            }
        }
        public int SWPosition8
        {
            set
            {
                _swPosition8 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _swPosition8;
            }
        }
        public int Position9
        {
            set
            {
                _position9 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _position9;
            }
        }
        public int HWPosition9
        {
            set
            {
                _hwPosition9 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _hwPosition9;
            }
        }
        public int SWPosition9
        {
            set
            {
                _swPosition9 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _swPosition9;
            }
        }
        /// <summary>
        /// Position 10's main piece is the 37th in the code, at offset 36 in Set.
        /// </summary>
        public int Position10
        {
            set
            {
                _position10 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _position10;
            }
        }
        public int HWPosition10
        {
            set
            {
                _hwPosition10 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _hwPosition10;
            }
        }
        public int SWPosition10
        {
            set
            {
                _swPosition10 = value;
                _OrderNumber = parse();
            }
            get
            {
                return _swPosition10;
            }
        }
        /// <summary>
        /// Unlike the index setters, this one stores the value without calling parse, as parse
        /// reads no rule value.
        /// </summary>
        public int PowerSupplyRule
        {
            set
            {
                _powerSupplyRule = value;
            }
            get
            {
                return _powerSupplyRule;
            }
        }
        public int CommModRule
        {
            set
            {
                _commModRule = value;
            }
            get
            {
                return _commModRule;
            }
        }
        /// <summary>
        /// A plain stored value, like the other two rule properties; the code is not rebuilt when
        /// it changes.
        /// </summary>
        public int PositionRule
        {
            set
            {
                _positionRule = value;
            }
            get
            {
                return _positionRule;
            }
        }

        #endregion
        #region Validation
        /// <summary>
        /// Returns true for every field type and text, so any input passes this check.
        /// </summary>
        public bool CheckFieldValidity(FieldType ftype, string text)
        {
            return true;
        }
        #endregion
        #region Attributes in Element options

        /// <summary>
        /// Resets every index to 0, then replaces the main option lists, the rule lists and the
        /// application type lists with lists read from XML. The HW and SW lists are not touched,
        /// and the cached code is not rebuilt. Call Get afterwards to see the code built from the
        /// first option of each list.
        /// </summary>
        public void InitOptions()
        {

            #region Standard

            // Index 0 selects the first entry of each list; if a freshly read list is empty, parse
            // writes "-" for that slot.
            _powerSupply2 = 0;
            _powerSupply1 = 0;
            _communicationModule = 0;
            _position1 = 0;
            _position2 = 0;
            _position3 = 0;
            _position4 = 0;
            _position5 = 0;
            _position6 = 0;
            _position7 = 0;
            _position8 = 0;
            _position9 = 0;
            _position10 = 0;

            // HW indices also return to 0, pointing at the first entry of whatever the HW lists
            // already hold.
            _hwPowerSupply2 = 0;
            _hwPowerSupply1 = 0;
            _hwCommunicationModule = 0;
            _hwPosition1 = 0;
            _hwPosition2 = 0;
            _hwPosition3 = 0;
            _hwPosition4 = 0;
            _hwPosition5 = 0;
            _hwPosition6 = 0;
            _hwPosition7 = 0;
            _hwPosition8 = 0;
            _hwPosition9 = 0;
            _hwPosition10 = 0;

            // Same reset for the SW indices.
            _swPowerSupply2 = 0;
            _swPowerSupply1 = 0;
            _swCommunicationModule = 0;
            _swPosition1 = 0;
            _swPosition2 = 0;
            _swPosition3 = 0;
            _swPosition4 = 0;
            _swPosition5 = 0;
            _swPosition6 = 0;
            _swPosition7 = 0;
            _swPosition8 = 0;
            _swPosition9 = 0;
            _swPosition10 = 0;


            // Each result is assigned over the field, so any reference taken earlier to the
            // previous list keeps the old contents. A null result makes parse write "-" for that
            // slot, but Set reads the main lists without null guards and would throw
            // NullReferenceException.
            asPowerSupply2 = Xml_ReadOrderCode_Options("PowerSupply2");
            asPowerSupply1 = Xml_ReadOrderCode_Options("PowerSupply1");
            asCommunicationModule = Xml_ReadOrderCode_Options("CommunicationModule");
            // The position lists use the key strings exactly as written here; changing a key
            // changes which options the reader is asked for.
            asPosition1 = Xml_ReadOrderCode_Options("Postion1");
            asPosition2 = Xml_ReadOrderCode_Options("Postion2");
            asPosition3 = Xml_ReadOrderCode_Options("Postion3");
            asPosition4 = Xml_ReadOrderCode_Options("Postion4");
            asPosition5 = Xml_ReadOrderCode_Options("Postion5");
            asPosition6 = Xml_ReadOrderCode_Options("Postion6");
            asPosition7 = Xml_ReadOrderCode_Options("Postion7");
            asPosition8 = Xml_ReadOrderCode_Options("Postion8");
            asPosition9 = Xml_ReadOrderCode_Options("Postion9");
            asPosition10 = Xml_ReadOrderCode_Options("Postion10");

            // The rule lists use one key per kind of slot rather than one per slot.
            asPowerSupplyRule = Xml_ReadOrderCode_Rules("PowerSupply");
            asCommModRule = Xml_ReadOrderCode_Rules("CommunicationModule");
            asPositionRule = Xml_ReadOrderCode_Rules("Position");
            // Application types and their positions come from the same options reader, while
            // asManageTypes uses a different reader on the same "ApplicationTypes" key.
            asApplicationTypes = Xml_ReadOrderCode_Options("ApplicationTypes");
            asApplicationTypePositions = Xml_ReadOrderCode_Options("ApplicationTypePositions");
            asManageTypes = Xml_ReadManageType_Options("ApplicationTypes");

            #endregion
        }
        #endregion
    }
}
