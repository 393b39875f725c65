/*
 * Holds one protocol instance's identity: the protocol, a short address prefix, an instance id and
 * name, and a property id picked from the protocol. Every constructor ends in the four-argument
 * one, which strips a trailing instance id from the short address so GetFullShortAddressId appends
 * it exactly once.
 */
using System;
using DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CMT
{
	internal class CommProtocolInstance
	{
		private string _instId = string.Empty;
		private string _instName = string.Empty;
		private CMTProtocolEnum _protocol = default(CMTProtocolEnum);
		private string _shortAddressId = string.Empty;
		private string _propertyId = string.Empty;

		private static string GetProtocolId(CMTProtocolEnum protocol)
		{
			// Matches on the enum name; values not listed throw, and so does every constructor.
			switch (protocol.ToString())
			{
				case "DNP30":
					return "DNP";
				case "IEC101_104":
					return "I5C";
				case "IEC103":
					return "I3C";
				case "MODBUS":
					return "MBS";
			}
			throw new ApplicationException("Unknown protocol");
		}

		private static string GetPropertyId(CMTProtocolEnum protocolEnum)
		{
			switch (protocolEnum.ToString())
			{
				case "MODBUS":
					return "CDC";
				case "DNP30":
					return "Object";
				case "IEC103":
					return "DAType";
				case "IEC101_104":
					return "DAType";
			}
			throw new ApplicationException("Unknown protocol");
		}

		/// <summary>
		/// For example, MODBUS gives short address "MBS" with empty instance id and name.
		/// </summary>
		public CommProtocolInstance(CMTProtocolEnum protocol)
			: this(protocol, GetProtocolId(protocol))
		{ }

		public CommProtocolInstance(CMTProtocolEnum protocol, string shortAddressId)
			: this(protocol, shortAddressId, string.Empty, string.Empty)
		{
		}

		public CommProtocolInstance(IProtocolInstance inst)
			: this(inst.Protocol, inst.ShortAddressId, inst.InstanceId, inst.InstanceName)
		{
		}

		public CommProtocolInstance(CMTProtocolEnum protocol, string shortAddressId, string instId, string instName)
		{
			_protocol = protocol;
			// For example, "DNP3" with instId "3" becomes "DNP"; an empty instId leaves the
			// address unchanged.
			_shortAddressId = shortAddressId.EndsWith(instId) ? shortAddressId.Substring(0, shortAddressId.Length - instId.Length) : shortAddressId;
			_instId = instId ?? string.Empty;
			_instName = instName ?? string.Empty;
			_propertyId = GetPropertyId(protocol);
		}

		public string InstanceId
		{
			get { return _instId; }
		}

		public string InstanceName
		{
			get { return _instName; }
		}

		public CMTProtocolEnum Protocol
		{
			get { return _protocol; }
		}

		public string ShortAddressId
		{
			get { return _shortAddressId; }
		}

		public string GetFullShortAddressId()
		{
			// For example, "DNP" plus "3" rebuilds "DNP3".
			return _shortAddressId + _instId;
		}

		public string PropertyId
		{
			get { return _propertyId; }
		}
	}
}
