/*
 * Builds a relay type field from an XML configuration element, picking the concrete type by the
 * element's class attribute.
 */
using System;
using System.Diagnostics;
using System.Xml;

namespace DRAVEVIO.PCM.FI.Tiger.ANSICatalogNumber
{
	internal static class RelayTypeFieldFactory
	{
		public static RelayTypeField Create(RelayType p_relayType, XmlElement p_configurationElement)
		{
			RelayTypeField result = null;
			string attribute = p_configurationElement.GetAttribute("class");
			if (attribute != null && attribute == "SingleCharacter")
			{
				result = new SingleCharacterRelayTypeFieldEx(p_relayType, p_configurationElement);
			}
			else
			{
				// Any other class value, including an absent attribute, raises a trace failure,
				// and null is returned.
				Trace.Fail("Unrecognized Relay Type Field class");
			}
			return result;
		}
	}
}
