/*
 * Checks how the ordering-code selection manager for REF615 validates codes and turns a valid one
 * into a relay with its plus code, configuration file and logical nodes. It also checks that codes
 * with a disabled option, or a relay of another IED type, are refused, and that a code cut short
 * still selects the options it holds. Each test builds its own manager through Load and disposes
 * it at the end.
 */
using System.Windows.Forms;
using DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber;
using Xunit;

namespace Tiger.Tests
{
    /// <summary>
    /// Tests in the OrderCode collection never run in parallel with one another.
    /// </summary>
    [Collection("OrderCode")]
    public class OrderCodeTests
    {
        /// <summary>
        /// Takes the option manager from the caller, so a test can keep the same instance and
        /// inspect its relay list after loading. The text-box manager gets a new empty panel, and
        /// the last argument is null.
        /// </summary>
        static OrderingCodeSelectionManager Load(ComboBoxOptionManager options)
        {
            return new OrderingCodeSelectionManager("REF615", new TextBoxOrderingCodeManager(new Panel()), options, null);
        }

        [Fact]
        public void ValidCodeGivesRelayOptionsAndLogicalNodes()
        {
            using (var m = Load(new ComboBoxOptionManager(new GroupBox())))
            {
                Assert.True(m.IsOrderingCodeValid("HBFAAE1E"));
                m.OrderingCode = "HBFAAE1E";
                Assert.Equal("STDAF", m.SelectedRelay.ID);
                Assert.Equal("EF21", m.SelectedRelay.PlusCode);
                Assert.Equal("AD_STD.XML", m.SelectedConfigurationFile);
                Assert.Equal(new[] { "LD0.LLN0", "LD0.LPHD1", "LD0.PHLPTOC1", "LD0.EFLPTOC1" }, m.SelectedRelay.CompleteLogicalNodeNameList);
            }
        }

        [Fact]
        public void DisabledOptionAndOtherIedTypeAreRefused()
        {
            var options = new ComboBoxOptionManager(new GroupBox());
            using (var m = Load(options))
            {
                Assert.False(m.IsOrderingCodeValid("HBFADN1E"));
                RelayType relay = options.RelayList.Find(r => r.IsMatchOfBasicRelayType("HBFADN1E"));
                // Validating the matched relay directly shows why the code was refused: the
                // option's availability state, not a format error.
                Assert.Equal(ValidationState.OptionNotAvailable, relay.ValidateCatalogNumber("HBFADN1E", new CatalogNumberTextFormatter()));
                Assert.Equal("Option not currently available", relay.Options[0].ErrorText);
                // HBTA is a relay of another IED type (id ending in AT), so it is not offered for REF615.
                Assert.False(m.IsOrderingCodeValid("HBTAA1E"));
                // After loading for REF615, the option manager holds two relays.
                Assert.Equal(2, options.RelayList.Count);
            }
        }

        [Fact]
        public void ShortCodeSelectsTheOptionsItHolds()
        {
            using (var m = Load(new ComboBoxOptionManager(new GroupBox())))
            {
                // A partial code still picks the relay, and it fills the first option from the
                // characters it holds.
                m.OrderingCode = "HBFAA";
                Assert.Equal("STDAF", m.SelectedRelay.ID);
                Assert.Equal("A", m.SelectedRelay.Options[0].SelectedOptionCode.Name);
            }
        }
    }
}
