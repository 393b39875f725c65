/*
 * Wraps a licence model for the wizard. LicenseViewModel builds one group view model per model
 * group once, at construction, and each group builds one option view model per option; Get hands
 * back that fixed list. A group's selection starts empty and Map replaces it as a whole, and
 * GetSelectedOptions returns the list from the last Map call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DRAVEVIO.FI.ConfigurationWizardTiger.WPF.ViewModel.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model;

namespace DRAVEVIO.FI.ConfigurationWizardTiger.WPF.ViewModel.License
{
	/// <summary>
	/// The licence groups of a model as the wizard shows them, one view model per group.
	/// </summary>
	internal class LicenseViewModel : ILicense
	{
		private readonly List<ILicenseGroupViewModel> groups;

		public LicenseViewModel(ILicenseModel model)
		{
			groups = model.Groups.Select(group => (ILicenseGroupViewModel)new LicenseGroupViewModel(group)).ToList();
		}

		public IEnumerable<ILicenseGroupViewModel> Get()
		{
			return groups;
		}
	}

	internal class LicenseGroupViewModel : ILicenseGroupViewModel
	{
		private List<ILicenseOptionViewModel> selected = new List<ILicenseOptionViewModel>();

		public LicenseGroupViewModel(ILicenseGroup group)
		{
			LicenseGroup = group;
			IsValid = true;
			Options = new ObservableCollection<ILicenseOptionViewModel>(group.Options.Select(option => (ILicenseOptionViewModel)new LicenseOptionViewModel(option)));
		}

		public bool IsValid { get; set; }
		public ILicenseGroup LicenseGroup { get; private set; }
		public ObservableCollection<ILicenseOptionViewModel> Options { get; private set; }

		/// <summary>
		/// Selects the group's options of the given licence options; null selects none.
		/// </summary>
		public void Map(IEnumerable<ILicenseOption> selectedLicenseOptions)
		{
			// Only the group's own option view models are kept, those whose underlying licence
			// option is in the given set, and they stay in the group's option order. Options in
			// the set that belong to other groups match nothing here and are ignored.
			selected = selectedLicenseOptions == null ? new List<ILicenseOptionViewModel>()
				: Options.Where(option => selectedLicenseOptions.Contains(option.LicenseOption)).ToList();
		}

		public IEnumerable<ILicenseOptionViewModel> GetSelectedOptions()
		{
			return selected;
		}
	}

	internal class LicenseOptionViewModel : ILicenseOptionViewModel
	{
		public LicenseOptionViewModel(ILicenseOption option)
		{
			LicenseOption = option;
			Id = option.Id;
			IsValid = true;
			IsVisible = true;
		}

		public string Id { get; set; }
		public string Description { get; set; }
		public bool IsValid { get; set; }
		public bool IsVisible { get; set; }
		public ILicenseOption LicenseOption { get; private set; }
	}
}
