using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.RIO.ConPackUtilities
{
	public partial class OrderNumber
	{
		/// <summary>
		/// Drops the instance number that ends a logical node name, e.g. (1, "PTOC1", "LD0.PTOC1")
		/// gives "LD0.PTOC". A name without an instance (0) is returned unchanged.
		/// </summary>
		private string GetModifiedLnName(int instNo, string lnName, string fullName)
		{
			string suffix = Convert.ToString(instNo);
			if (instNo == 0 || !lnName.EndsWith(suffix) || !fullName.EndsWith(suffix))
				return fullName;
			return fullName.Substring(0, fullName.Length - suffix.Length);
		}

		/// <summary>
		/// Gives a logical node name the instance of another, e.g. (2, 5, "LD0.PTOC2", "PTOC2")
		/// gives "LD0.PTOC5".
		/// </summary>
		private string GetModifiedLnName(int oldInstNo, int newInstNo, string fullName, string lnName)
		{
			return GetModifiedLnName(oldInstNo, lnName, fullName) + Convert.ToString(newInstNo);
		}

		/// <summary>
		/// The first instance from instNo on whose name is not taken yet, as "name,instance"; e.g.
		/// (2, "LD0.PTOC2", {LD0.PTOC2, LD0.PTOC3}) gives "LD0.PTOC4,4".
		/// </summary>
		private string GetNextAvailableLN(int instNo, string lnName, Dictionary<string, int> takenNames)
		{
			string baseName = GetModifiedLnName(instNo, lnName, lnName);
			while (takenNames.ContainsKey(baseName + Convert.ToString(instNo)))
				instNo++;
			return baseName + Convert.ToString(instNo) + "," + Convert.ToString(instNo);
		}

		/// <summary>
		/// The module stored at a position counts as replaced when both its name and its instance
		/// differ from the logical node now ordered there.
		/// </summary>
		private bool IsModuleModifiedInPosition(string storedModuleName, int position, string lnName)
		{
			string storedBase = new string(storedModuleName.Reverse().SkipWhile(char.IsDigit).Reverse().ToArray());
			string lnBase = new string(lnName.Reverse().SkipWhile(char.IsDigit).Reverse().ToArray());
			return !storedBase.Equals(lnBase) && ConPackUtilitiesRIO.GetFbInstNo(storedModuleName) != ConPackUtilitiesRIO.GetFbInstNo(lnName);
		}

		/// <summary>
		/// Creates the IED property SimModulesInformation with the given table when it is missing.
		/// </summary>
		private void CreateSimModuleInfoPropertyIfNotExist(IPCMNavigatorStructureObject nso, Dictionary<string, Tuple<string, int>> simModulesInformation)
		{
			if (!nso.Dso.HasProperty("SimModulesInformation"))
			{
				nso.Dso.CreatePropertySpec(new DRAVEVIO.PCM.Data.PropertySpec("SimModulesInformation", typeof(Dictionary<string, Tuple<string, int>>)));
				nso.Dso.SetPropertyValue("SimModulesInformation", simModulesInformation);
			}
		}
	}
}
