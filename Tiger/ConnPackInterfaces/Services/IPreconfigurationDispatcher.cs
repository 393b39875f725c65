/*
 * Declares a disposable dispatcher contract that returns identifying strings and a list of
 * supported versions, and raises progress events plus a completion event carrying one boolean
 * result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DRAVEVIO.PCM.ConnPackInterfaces.Services {
	public class PreconfigurationResultEventArg : EventArgs {
		/// <summary>
		/// Assigned only in the constructor and readonly, so event handlers cannot change the
		/// reported result.
		/// </summary>
		public readonly bool PreconfigurationResult;
		public PreconfigurationResultEventArg (bool result) {
			PreconfigurationResult = result;
		}
	}
	public interface IPreconfigurationDispatcher : IDisposable {
		string GetIedTypeName ();
		string GetConpackVersion ();
		List<string> GetSupportedIedVersions ();
		event EventHandler<ProgressChangedEventArgs> ProgressChanged;
		event EventHandler<PreconfigurationResultEventArg> PreconfigurationCompleted;
	}
}
