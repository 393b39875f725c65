namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Context used in catalog number validation.
    /// </summary>
	internal class CatalogNumberValidationContext
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="CatalogNumberValidationContext" /> class.
            /// </summary>
            /// <param name="p_sCatalogNumber">The catalog number.</param>
            /// <param name="p_textFormatter">The text formatter.</param>
            /// <param name="p_relay">The relay.</param>
            public CatalogNumberValidationContext(
                string p_sCatalogNumber,
                CatalogNumberTextFormatter p_textFormatter,
                RelayType p_relay)
            {
                // The stored copy and the working copy are upper case, and the option lookup below
                // is given the upper-case number as well.
                m_sCatalogNumberBeingValidated = p_sCatalogNumber.ToUpper();
                m_workingCatalogNumber = new StringBuilder(m_sCatalogNumberBeingValidated);
                m_textFormatter = p_textFormatter;
                // The selected-option dictionary is complete when construction returns. If a
                // dependent option can't be resolved, the constructor throws.
                InitializeCatalogNumberSelectedOptionDictionary(m_sCatalogNumberBeingValidated, p_relay);
            }

            /// <summary>
            /// Initializes the catalog number selected option dictionary.
            /// </summary>
            /// <param name="p_sCatalogNumber">The catalog number.</param>
            /// <param name="p_relay">The relay.</param>
            private void InitializeCatalogNumberSelectedOptionDictionary(string p_sCatalogNumber, RelayType p_relay)
            {
                // Simple options must be resolved before complex ones, because each complex option
                // looks up the code ID chosen for the option it depends on.
                Dictionary<CatalogNumberOption, string> nameDictionary = CreateNameDictionary(p_sCatalogNumber, p_relay);
                List<CatalogNumberOptionComplex> list = new List<CatalogNumberOptionComplex>();

                AddKnownOptionsIdsToSelectedOptionDictionary(p_relay, list, nameDictionary);
                AddDeferedOptionsToSelectedOptionDictonary(p_relay, list, nameDictionary);
            }

            /// <summary>
            /// Creates the name dictionary.
            /// </summary>
            /// <param name="p_sCatalogNumber">The catalog number.</param>
            /// <param name="p_relay">The relay.</param>
            /// <returns></returns>
            private Dictionary<CatalogNumberOption, string> CreateNameDictionary(string p_sCatalogNumber, RelayType p_relay)
            {
                // The relay name is assumed to be the prefix and is cut by its length alone,
                // without checking it. A number shorter than the name makes Remove throw.
                StringBuilder builder = new StringBuilder(p_sCatalogNumber);
                builder.Remove(0, p_relay.Name.Length);
                Dictionary<CatalogNumberOption, string> nameDictionary = new Dictionary<CatalogNumberOption, string>();

                foreach (CatalogNumberOption option in p_relay.Options)
                {
                    // Every option gets the same builder in Options order, so how the segments are
                    // read depends on that order. Adding the same option twice would throw.
                    nameDictionary.Add(option, option.GetSelectionFromCatalogNumber(builder));
                }

                return nameDictionary;
            }
            /// <summary>
            /// Adds the known options ids to selected option dictionary.
            /// </summary>
            /// <param name="p_relay">The relay.</param>
            /// <param name="p_deferedList">The defered list.</param>
            /// <param name="p_nameDictionary">The name dictionary.</param>
            private void AddKnownOptionsIdsToSelectedOptionDictionary(
                RelayType p_relay,
                List<CatalogNumberOptionComplex> p_deferedList,
                Dictionary<CatalogNumberOption, string> p_nameDictionary)
            {
                foreach (CatalogNumberOption option in p_relay.Options)
                {
                    // Complex options are deferred whatever their position, since their codes
                    // depend on another option's selection.
                    if (option is CatalogNumberOptionComplex)
                    {
                        p_deferedList.Add(option as CatalogNumberOptionComplex);
                    }
                    else
                    {
                        List<CatalogNumberOptionCode> list = option.GetCatalogOptionCodes(true, false);
                        foreach (CatalogNumberOptionCode code in list)
                        {
                            // Only the first code whose name matches is recorded. An option whose
                            // segment matches no code gets no entry, and any option depending on
                            // it can't be resolved.
                            if (code.Name == p_nameDictionary[option])
                            {
                                m_catalogNumberSelectedOptionDictionary.Add(option, code.ID);
                                break;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Adds the defered options to selected option dictonary.
            /// </summary>
            /// <param name="p_relay">The relay.</param>
            /// <param name="p_deferedList">The defered list.</param>
            /// <param name="nameDictionary">The name dictionary.</param>
            private void AddDeferedOptionsToSelectedOptionDictonary(
                RelayType p_relay,
                List<CatalogNumberOptionComplex> p_deferedList,
                Dictionary<CatalogNumberOption, string> nameDictionary)
            {
                // Each pass resolves every deferred option whose dependency is already resolved,
                // so chains of dependencies settle over several passes. i limits the run to at
                // most Options.Count + 1 passes, and the pass on which i is 0 throws even if
                // nothing is left.
                for (int i = p_relay.Options.Count; p_deferedList.Count > 0; i--)
                {
                    List<CatalogNumberOptionComplex> list = new List<CatalogNumberOptionComplex>();
                    foreach (CatalogNumberOptionComplex option in p_deferedList)
                    {
                        if (m_catalogNumberSelectedOptionDictionary.ContainsKey(option.OptionDependentOn))
                        {
                            foreach (CatalogNumberOptionCode code in
                                option.GetOptionCodeListForSelection(m_catalogNumberSelectedOptionDictionary[option.OptionDependentOn]))
                            {
                                // There is no break after a match, so two codes with the same name
                                // would make Add throw on the duplicate key.
                                if (code.Name == nameDictionary[option])
                                {
                                    // A resolved dependency with no matching code drops the
                                    // option: it isn't added and isn't retried.
                                    m_catalogNumberSelectedOptionDictionary.Add(option, code.ID);
                                }
                            }
                        }
                        else
                        {
                            list.Add(option);
                        }
                    }
                    // Only options whose dependency was still missing are carried into the next
                    // pass.
                    p_deferedList = list;

                    if (i <= 0)
                    {
                        throw new ANSICatalogNumberException("Unresolved reference", ANSICatalogNumberExceptionCategory.Exception);
                    }
                }
            }

            /// <summary>
            /// Gets the selected options.
            /// </summary>
            /// <value>The selected options.</value>
            public Dictionary<CatalogNumberOption, string> SelectedOptions
            {
                get
                {
                    return m_catalogNumberSelectedOptionDictionary;
                }
            }

            /// <summary>
            /// Gets the catalog number.
            /// </summary>
            /// <value>The catalog number.</value>
            public string CatalogNumber
            {
                get
                {
                    return m_sCatalogNumberBeingValidated;
                }
            }

            /// <summary>
            /// Gets the working catalog number.
            /// </summary>
            /// <value>The working catalog number.</value>
            public StringBuilder WorkingCatalogNumber
            {
                get
                {
                    return m_workingCatalogNumber;
                }
            }

            /// <summary>
            /// Gets the text formatter.
            /// </summary>
            /// <value>The text formatter.</value>
            public CatalogNumberTextFormatter TextFormatter
            {
                get
                {
                    return m_textFormatter;
                }
            }

            /// <summary>
            /// Gets or sets the state.
            /// </summary>
            /// <value>The state.</value>
            public ValidationState State
            {
                get
                {
                    return m_eValidationState;
                }
                set
                {
                    // The state can only rise: a value not greater than the current one is
                    // ignored, so a later check can't lower an earlier, more severe result. This
                    // depends on the ValidationState values being ordered by severity.
                    if (value > m_eValidationState)
                    {
                        m_eValidationState = value;
                    }
                }
            }

            /// <summary>
            /// The catalog number selected option dictionary
            /// </summary>
            private Dictionary<CatalogNumberOption, string> m_catalogNumberSelectedOptionDictionary = new Dictionary<CatalogNumberOption, string>();

            /// <summary>
            /// The validation state
            /// </summary>
            private ValidationState m_eValidationState = ValidationState.Valid;

            /// <summary>
            /// The catalog number being validated
            /// </summary>
            private string m_sCatalogNumberBeingValidated;

            /// <summary>
            /// The working catalog number
            /// </summary>
            private StringBuilder m_workingCatalogNumber;

            /// <summary>
            /// The text formatter
            /// </summary>
            private CatalogNumberTextFormatter m_textFormatter;
        }
}
