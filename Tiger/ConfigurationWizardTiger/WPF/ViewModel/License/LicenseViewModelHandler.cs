/*
 * Keeps license group and option view models consistent after one group's selection changes. It
 * marks groups and options valid or invalid, shows or hides options, and remaps selections,
 * reading every group from the injected ILicense through Get. UpdateValidity first resets the
 * selected group to valid. It then applies rules carried by the selected options to other groups,
 * and rules that other groups declare against the selected group. UpdateVisibility recomputes
 * option visibility in groups linked to the selected group and moves their selection onto visible
 * options. UpdateSelection maps an order code's selection onto every group.
 */
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.FI.ConfigurationWizardTiger.WPF.ViewModel.Interfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LicenseCode.Model;

namespace DRAVEVIO.FI.ConfigurationWizardTiger.WPF.ViewModel.License
{
	internal class LicenseViewModelHandler : ILicenseViewModelHandler
	{
		private ILicense licenseViewModel;
		public LicenseViewModelHandler(ILicense viewModel)
		{
			this.licenseViewModel = viewModel;
		}
		public void UpdateValidity(ILicenseGroupViewModel selectedGroupViewModel)
		{
			var selectedOptions = selectedGroupViewModel.GetSelectedOptions();
			string selLicenseGrpId = selectedGroupViewModel.LicenseGroup.Id;
			// A null or empty selection marks the group invalid and skips all propagation.
			if (selectedOptions == null || !selectedOptions.Any())
			{
				selectedGroupViewModel.IsValid = false;
				return;
			}
			selectedGroupViewModel.IsValid = true;
			selectedOptions.ForEach(delegate (ILicenseOptionViewModel selOption)
			{
				selOption.IsValid = true;
			});
			// Resetting every option to valid clears flags left by an earlier selection, so later
			// steps only need to turn options invalid where a rule says so.
			selectedGroupViewModel.Options.ForEach(delegate (ILicenseOptionViewModel opt)
			{
				opt.IsValid = true;
			});
			var licenseGroups = licenseViewModel.Get();
			UpdateDependentValidityDigits(licenseGroups, selectedGroupViewModel);
			// Only groups whose validity links name the selected group's Id are re-checked against
			// its selection.
			foreach (ILicenseGroupViewModel item in licenseGroups.Where((ILicenseGroupViewModel licenseGroup) => (!licenseGroup.LicenseGroup.HasLinkedValidityOptions ? false : licenseGroup.LicenseGroup.IsGroupIdInLinkedValidityOptions(selLicenseGrpId))))
			{
				UpdateOtherLicenseGroupValidityDigits(item, selectedGroupViewModel);
			}
		}
		public void UpdateVisibility(ILicenseGroupViewModel selectedGroupViewModel)
		{
			var selectedOptions = selectedGroupViewModel.GetSelectedOptions();
			string groupId = selectedGroupViewModel.LicenseGroup.Id;
			if (selectedOptions == null || !selectedOptions.Any())
			{
				return;
			}
			var licenseGroups = licenseViewModel.Get();
			foreach (ILicenseGroupViewModel licenseGroupViewModel in
				from dig in licenseGroups
					where (!dig.LicenseGroup.HasLinkedVisibilityOptions ? false : dig.LicenseGroup.IsGroupIdInLinkedVisibilityOptions(groupId))
					select dig)
			{
				// The group is resolved by Id from the same list. Its options are then paired with
				// the linked group's options by position, which relies on both lists having the
				// same order and length.
				ILicenseGroupViewModel targetGroupViewModel = licenseGroups.First((ILicenseGroupViewModel selectionDigit) => selectionDigit.LicenseGroup.Id.Equals(licenseGroupViewModel.LicenseGroup.Id));
				var selectedOptionsForDigit = targetGroupViewModel.GetSelectedOptions();
				int optionIndex = 0;
				foreach (ILicenseOptionViewModel option in licenseGroupViewModel.Options)
				{
					ILicenseOptionViewModel targetOption = targetGroupViewModel.Options[optionIndex];
					optionIndex++;
					// An option stays visible only if no selected option of the source group hides
					// it, and a null answer counts as visible. For example, with two selected
					// options answering null and false, the option is hidden.
					targetOption.IsVisible = selectedOptions.All((ILicenseOptionViewModel selOption) => {
						bool? isVisible = option.LicenseOption.IsOptionVisible(groupId, selOption.Id);
						return (!isVisible.HasValue ? true : isVisible.GetValueOrDefault());
					});
				}
				// Groups with nothing selected only get their visibility updated.
				if (selectedOptionsForDigit == null || !selectedOptionsForDigit.Any())
				{
					continue;
				}
				List<ILicenseOptionViewModel> currentSelectedOptions = (
					from opt in targetGroupViewModel.Options
					where selectedOptionsForDigit.Any((ILicenseOptionViewModel selOptionForDigit) => opt.Id.Equals(selOptionForDigit.Id))
					select opt).ToList();
				if (!currentSelectedOptions.Any())
				{
					targetGroupViewModel.Map(null);
					// This returns from the whole method, so linked groups after this one are not
					// processed.
					return;
				}
				// Hidden options are dropped from the selection. The remaining options are valid
				// only if every previously selected option was valid.
				if (currentSelectedOptions.Any((ILicenseOptionViewModel opt) => opt.IsVisible))
				{
					targetGroupViewModel.Map(
						from opt in currentSelectedOptions
						where opt.IsVisible
						select opt.LicenseOption);
					targetGroupViewModel.GetSelectedOptions().ForEach((ILicenseOptionViewModel selOption) => selOption.IsValid = selectedOptionsForDigit.All((ILicenseOptionViewModel oldSelOption) => oldSelOption.IsValid));
				}
				else
				{
					// When every selected option became hidden, the selection moves to the first
					// visible option and keeps that option's validity. First throws if no option
					// is visible.
					ILicenseOptionViewModel nextImmediateOption = targetGroupViewModel.Options.First((ILicenseOptionViewModel opt) => opt.IsVisible);
					targetGroupViewModel.Map(new List<ILicenseOption>()
					{
						nextImmediateOption.LicenseOption
					});
					targetGroupViewModel.GetSelectedOptions().ForEach((ILicenseOptionViewModel selOption) => selOption.IsValid = nextImmediateOption.IsValid);
				}
			}
		}

		public void UpdateSelection(ILicenseModel licenseModel, string orderCode)
		{
			IDictionary<ILicenseGroup, IEnumerable<ILicenseOption>> selectedOptions = LicenseMappingService.GetSelectedOptions(licenseModel, orderCode);
			IEnumerable<ILicenseGroupViewModel> licenseGroupViewModel = licenseViewModel.Get();
			licenseGroupViewModel.ForEach(delegate (ILicenseGroupViewModel selDigit)
			{
				// The dictionary indexer throws if the mapping result has no entry for a group.
				selDigit.Map(selectedOptions[selDigit.LicenseGroup]);
			});
		}

		private void UpdateDependentValidityDigits(IEnumerable<ILicenseGroupViewModel> licenseGroupsViewModel, ILicenseGroupViewModel selectedLicenseGroup)
		{
			IEnumerable<ILicenseOptionViewModel> selectedOptions = selectedLicenseGroup.GetSelectedOptions();
			// Propagation runs only when the group has linked validity options and at least one
			// selected option carries validity rules.
			if (!selectedLicenseGroup.LicenseGroup.HasLinkedValidityOptions || !selectedOptions.Any((ILicenseOptionViewModel selLicenseOption) => selLicenseOption.LicenseOption.ValidityOptions.Any()))
			{
				return;
			}
			foreach (ILicenseGroupViewModel licenseGroupViewModel in licenseGroupsViewModel)
			{
				foreach (ILicenseOptionViewModel selectedOption in selectedOptions)
				{
					if (!selectedOption.LicenseOption.IsOptionValidityAffected(licenseGroupViewModel.LicenseGroup.Id))
					{
						continue;
					}
					foreach (ILicenseOptionViewModel option in licenseGroupViewModel.Options)
					{
						ILicenseOptionViewModel viewModelOption = option;
						ILicenseOptionViewModel licenseOptionViewModel = viewModelOption;
						// A null answer means no rule applies, so the option is treated as valid.
						bool? isValid = selectedOption.LicenseOption.IsOptionValid(licenseGroupViewModel.LicenseGroup.Id, viewModelOption.Id);
						licenseOptionViewModel.IsValid = isValid ?? true;
						if (licenseGroupViewModel.GetSelectedOptions() == null || !licenseGroupViewModel.GetSelectedOptions().Any(selViewModelOption => selViewModelOption.Equals(viewModelOption)))
						{
							continue;
						}
						// The group's validity follows its selected option. With several selected
						// options or rules, the last one evaluated decides it.
						licenseGroupViewModel.GetSelectedOptions().First(selViewModelOption => selViewModelOption.Equals(viewModelOption)).IsValid = viewModelOption.IsValid;
						licenseGroupViewModel.IsValid = viewModelOption.IsValid;
					}
				}
			}
		}

		/// <summary>
		/// Re-evaluates every option of a linked group against each selected option of the changed
		/// group, asking the option itself whether it stays valid. A null answer counts as valid.
		/// Selected options copy the result, and the group takes its validity from the last
		/// selected pair that was evaluated.
		/// </summary>
		private void UpdateOtherLicenseGroupValidityDigits(ILicenseGroupViewModel otherLicenseGroup, ILicenseGroupViewModel selectedLicenseGroup)
		{
			IEnumerable<ILicenseOptionViewModel> selectedOptions = otherLicenseGroup.GetSelectedOptions();
			foreach (ILicenseOptionViewModel option in otherLicenseGroup.Options)
			{
				foreach (ILicenseOptionViewModel selectedGroupOption in selectedLicenseGroup.GetSelectedOptions())
				{
					ILicenseOptionViewModel licenseOptionViewModel = option;
					bool? isValid = option.LicenseOption.IsOptionValid(selectedLicenseGroup.LicenseGroup.Id, selectedGroupOption.Id);
					licenseOptionViewModel.IsValid = isValid ?? true;
					if (selectedOptions == null || !selectedOptions.Any((ILicenseOptionViewModel otherSelOptionForDigit) => otherSelOptionForDigit.Id.Equals(option.Id)))
					{
						continue;
					}
					selectedOptions.First((ILicenseOptionViewModel otherSelOption) => otherSelOption.Id.Equals(option.Id)).IsValid = option.IsValid;
					otherLicenseGroup.IsValid = option.IsValid;
				}
			}
		}
	}
}
