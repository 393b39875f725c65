using System;
using System.ComponentModel;
using System.Windows.Input;

namespace DRAVEVIO.FI.Tiger.AutoSynchronizerTool.Progress_dialog
{
    /// <summary>
    /// These is the viewmodel for the progress dialog. 
    /// Handles updating the dialog, allows the operation to be cancelled.
    /// </summary>
    public class ProgressViewModel : INotifyPropertyChanged, IRequestCloseViewModel, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// The dialog never creates this operation, but it still takes ownership: both Close and
        /// Dispose call its Dispose.
        /// </summary>
        private readonly IProgressOperation _operation;
        private bool _operationCompleted;
        private string _statusInfo;
        private int _percentage;
        private bool _cancelling;
        private ICommand _cancelCommand;
        private bool _canCancel;
        private bool _isIndeterminate;
        private RelayCommand _closeCommand;

        private bool _disposed;

        #endregion // Private Fields

        /// <summary>
        /// Initializes a new instance of the ProgressViewModel class.
        /// </summary>
        /// <param name="operation">A progress operation to track.</param>
        public ProgressViewModel(IProgressOperation operation)
        {
            _operation = operation;

            // These subscriptions keep this view model reachable from the operation until Dispose
            // removes them.
            _operation.PropertyChanged += operation_PropertyChanged;
            _operation.Completed += operation_Completed;

            // Status and cancel state are copied once here because the handlers only react to
            // later changes.
            StatusInformation = _operation.StatusInformation;
            CanCancel = _operation.CanCancel;

            // At the time when a long operating job starts it is safer to assume that indetermination has occured.
            IsIndeterminate = true;
        }

        /// <summary>
        /// Runs when a completed event is raised by the operation.
        /// Catch this event to set the boolean operation to be true.
        /// Call OnRequestClose.
        /// </summary>
        /// <param name="sender"> The event handler. </param>
        /// <param name="e"> Event arguments. </param>
        void operation_Completed(object sender, EventArgs e)
        {
            // Set before raising RequestClose so that CanClose is already true while the view
            // handles the request.
            _operationCompleted = true;
            OnRequestClose();
        }

        /// <summary>
        /// Handles operation property changed events.
        /// </summary>
        /// <param name="sender"> The event handler. </param>
        /// <param name="e"> Event arguments. </param>
        void operation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "StatusInformation":
                    // While cancelling, the operation's own status text must not overwrite the
                    // "Cancelling operation..." message.
                    if (!_cancelling)
                    {
                        StatusInformation = _operation.StatusInformation;
                    }

                    break;

                // Any value above 100 is clamped to 100. For example 130 becomes 100, and 140
                // after that raises nothing more.
                case "ProgressPercentage":
                    if (_operation.ProgressPercentage > 100)
                    {
                        if (ProgressPercentage != 100)
                        {
                            ProgressPercentage = 100;
                        }
                    }
                    else if ((_operation.ProgressPercentage != 0) && (IsIndeterminate == true))
                    {
                        IsIndeterminate = false;
                        ProgressPercentage = _operation.ProgressPercentage;
                    }
                    else
                    {
                        ProgressPercentage = _operation.ProgressPercentage;
                    }

                    break;

                case "CanCancel":
                    // Once a cancel has been requested, the operation cannot turn the cancel
                    // button back on.
                    if (!_cancelling)
                    {
                        CanCancel = _operation.CanCancel;
                    }

                    break;
            }
        }

        /// <summary>
        /// Gets the status information.
        /// </summary>
        public string StatusInformation
        {
            get { return _statusInfo; }
            set
            {
                if (_statusInfo == value)
                {
                    return;
                }

                _statusInfo = value;
                OnPropertyChanged("StatusInformation");
            }
        }

        /// <summary>
        /// Raised when the operation has completed, or has been cancelled.
        /// </summary>
        public event EventHandler Completed;

        /// <summary>
        /// Raised when the operation has completed, or has been cancelled.
        /// </summary>
        protected void OnCompleted()
        {
            var handler = Completed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Starts the operation.
        /// </summary>
        public void StartOperation()
        {
            // This returns without waiting for the operation. The end of the job is seen only
            // through the operation's Completed event.
            _operation.StartAsync();
        }

        /// <summary>
        /// Gets the progress as a percentage.
        /// </summary>
        public int ProgressPercentage
        {
            get { return _percentage; }
            set
            {
                // This has no equality check, so setting the same value still raises
                // PropertyChanged.
                _percentage = value;
                OnPropertyChanged("ProgressPercentage");
            }
        }

        /// <summary>
        /// Gets the command used to cancel the operation.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                // Created once on first access, so the view always binds to the same command
                // instance.
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel, param => CanCancel));
            }
        }

        /// <summary>
        /// Handles cancel command events.
        /// </summary>
        /// <param name="arg"> The command argument. </param>
        private void Cancel(object arg)
        {
            // This checks the operation's live flag rather than the cached CanCancel property.
            if (_operation.CanCancel)
            {
                // Set before Cancel() so that status or CanCancel changes raised during the cancel
                // call are ignored.
                _cancelling = true;
                _operation.Cancel();
                StatusInformation = "Cancelling operation...";
                // The bar goes back to indeterminate because there is no meaningful percentage
                // while cancelling.
                IsIndeterminate = true;
                CanCancel = false;
            }
        }

        /// <summary>
        /// Gets whether the operation is allowed to be cancelled.
        /// </summary>
        public bool CanCancel
        {
            get { return _canCancel; }
            set
            {
                if (_canCancel == value)
                {
                    return;
                }

                _canCancel = value;
                OnPropertyChanged("CanCancel");
            }
        }

        /// <summary>
        /// Raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="name">The name of the property that has changed.</param>
        public void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Gets or sets whether the progress bar is in indeterminate mode.
        /// </summary>
        public bool IsIndeterminate
        {
            get
            {
                return _isIndeterminate;
            }
            set
            {
                if (_isIndeterminate.Equals(value))
                {
                    return;
                }

                _isIndeterminate = value;
                OnPropertyChanged("IsIndeterminate");
            }
        }

        #region IRequestCloseViewModel Members

        /// <summary>
        /// Event to allow the view model to request from the view that it be closed.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// Raises the  event to allow the view model to request from the view that it be closed.
        /// </summary>
        public void OnRequestClose()
        {
            var handler = RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the close command to be passed to the view.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                // The close command is enabled only after the operation has raised Completed.
                return _closeCommand ?? (_closeCommand = new RelayCommand(param => Close(), param => CanClose));
            }
        }

        /// <summary>
        /// Gets whether the dialog is allowed to close.
        /// </summary>
        private bool CanClose
        {
            get
            {
                return _operationCompleted;
            }
        }

        /// <summary>
        /// Closes the dialog.
        /// </summary>
        private void Close()
        {
            if (_operation != null)
            {
                // This disposes the operation without unsubscribing the handlers. Dispose(bool)
                // may dispose it a second time.
                _operation.Dispose();
            }
        }

        #endregion // IRequestCloseViewModel Members

        #region IDisposable Members

        /// <summary>
        /// Releases the unmanaged resources used by the ProgressViewModel and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        private void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so the operation is disposed at most once by
            // this method.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Unsubscribe before disposing, so no events arrive in this view model from an
                // operation being torn down.
                _operation.PropertyChanged -= operation_PropertyChanged;
                _operation.Completed -= operation_Completed;
                
                _operation.Dispose();
            }

            _disposed = true;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the ProgressViewModel.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion // IDisposable Members
    }
}
