/*
 * Backs the recovery dialog shown when an image fails to load or process. The constructor takes
 * the failure args and a map from dialog result to a label and an action. Init copies each label
 * into a bindable text property and keeps each action. Each of the four commands sets the dialog
 * window's DialogResult and then calls its action with the failed image model. CloseApp and
 * MoveImageToTrash entries are required, and a missing RemoveCurrentState entry moves the default
 * button to move-to-trash.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using Common.Core.Interfaces;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar.DAM.Core.Models;
using Luminar.MainContent.Enums;
using Prism.Commands;

namespace Luminar.DAM.MainContent.ViewModels
{
	public class ReloadImageDialogViewModel : ObservableItem
	{
		private Action<IDAMImageModel> _removeSingleStepAction;
		private Action<IDAMImageModel> _removeAllStepsAction;
		private Action<IDAMImageModel> _moveImageToTrashAction;
		private Action<IDAMImageModel> _closeApplicationAction;
		private IPropagateExceptionEventArgs<IDAMImageModel> _args;
		private string _message;
		/// <summary>
		/// Undo is the default button unless Init finds no RemoveCurrentState entry.
		/// </summary>
		private bool _isRemoveCurrentDefault = true;
		private string _removeCurrentText;
		private string _removeAllText;
		private string _moveToTrashText;
		private string _closeAllText;
		private bool _isMoveToTrashDefault;

		/// <summary>
		/// A null map throws ArgumentNullException; args must also be non-null, because its
		/// FileName is read while building the message.
		/// </summary>
		internal ReloadImageDialogViewModel(IPropagateExceptionEventArgs<IDAMImageModel> args, Dictionary<ReloadDialogResultEnum, (string, Action<IDAMImageModel>)> resultActions)
		{
			if (resultActions == null)
			{
				throw new ArgumentNullException(nameof(resultActions));
			}
			_args = args;
			// Builds a three-line message: the translated prefix, the file name, then the
			// translated question.
			Message = new StringBuilder(TranslatorExtension.Translate("Something bad happened while processing image: "))
					  .AppendLine()
					  .Append(args.FileName)
					  .AppendLine()
					  .Append(TranslatorExtension.Translate("Try to recover it back to normal?"))
					  .ToString();
			Init(resultActions);
		}

		public string Message
		{
			get => _message;
			set
			{
				if (_message != value)
				{
					_message = value;
					RaisePropertyChanged();
				}
			}
		}

		/// <summary>
		/// Unlike Message, this setter and the ones below raise a change on every assignment, even
		/// when the value is unchanged.
		/// </summary>
		public bool IsRemoveCurrentDefault
		{
			get => _isRemoveCurrentDefault;
			set
			{
				_isRemoveCurrentDefault = value;
				RaisePropertyChanged();
			}
		}

		public bool IsMoveToTrashDefault
		{
			get => _isMoveToTrashDefault;
			set
			{
				_isMoveToTrashDefault = value;
				RaisePropertyChanged();
			}
		}

		public string RemoveCurrentText
		{
			get => _removeCurrentText;
			set
			{
				_removeCurrentText = value;
				RaisePropertyChanged();
			}
		}

		public string RemoveAllText
		{
			get => _removeAllText;
			set
			{
				_removeAllText = value;
				RaisePropertyChanged();
			}
		}

		public string MoveToTrashText
		{
			get => _moveToTrashText;
			set
			{
				_moveToTrashText = value;
				RaisePropertyChanged();
			}
		}

		public string CloseAllText
		{
			get => _closeAllText;
			set
			{
				_closeAllText = value;
				RaisePropertyChanged();
			}
		}

		private DelegateCommand<Window> _removeCurrentStepAndReload;

		/// <summary>
		/// Each command is created on first access and cached afterwards; the command parameter is
		/// the dialog window, which each handler uses to set DialogResult.
		/// </summary>
		public DelegateCommand<Window> RemoveCurrentStepAndReloadCommand => _removeCurrentStepAndReload ?? (_removeCurrentStepAndReload = new DelegateCommand<Window>(RemoveCurrentState));

		private DelegateCommand<Window> _removeAllStatesAndReload;

		public DelegateCommand<Window> RemoveAllStatesAndReloadCommand => _removeAllStatesAndReload ?? (_removeAllStatesAndReload = new DelegateCommand<Window>(RemoveAllStates));

		private DelegateCommand<Window> _closeApp;

		public DelegateCommand<Window> CloseAppCommand => _closeApp ?? (_closeApp = new DelegateCommand<Window>(CloseApplication));

		private DelegateCommand<Window> _moveImageToTrash;

		public DelegateCommand<Window> MoveToTrashCommand => _moveImageToTrash ?? (_moveImageToTrash = new DelegateCommand<Window>(MoveImageToTrash));


		private void Init(Dictionary<ReloadDialogResultEnum, (string, Action<IDAMImageModel>)> actions)
		{
			// Keys other than the four handled ones are ignored. Any of the four that is absent
			// leaves its label and action unset.
			foreach (var pair in actions)
			{
				switch (pair.Key)
				{
					case ReloadDialogResultEnum.CloseApp:
						CloseAllText = pair.Value.Item1;
						_closeApplicationAction = pair.Value.Item2;
						break;
					case ReloadDialogResultEnum.MoveImageToTrash:
						MoveToTrashText = pair.Value.Item1;
						_moveImageToTrashAction = pair.Value.Item2;
						break;
					case ReloadDialogResultEnum.RemoveAllStates:
						RemoveAllText = pair.Value.Item1;
						_removeAllStepsAction = pair.Value.Item2;
						break;
					case ReloadDialogResultEnum.RemoveCurrentState:
						RemoveCurrentText = pair.Value.Item1;
						_removeSingleStepAction = pair.Value.Item2;
						break;
				}
			}

			// Both of these entries must be supplied; otherwise ArgumentException is thrown.
			if (_closeApplicationAction == null)
			{
				throw new ArgumentException(nameof(actions));
			}

			if (_moveImageToTrashAction == null)
			{
				throw new ArgumentException(nameof(actions));
			}

			// The load-failure caller passes only CloseApp and MoveImageToTrash, so the dialog it
			// opens defaults to moving the image to the trash.
			if (_removeSingleStepAction == null)
			{
				IsRemoveCurrentDefault = false;
				IsMoveToTrashDefault = true;
			}
		}

		private void RemoveCurrentState(Window window)
		{
			// Setting DialogResult on a window shown with ShowDialog closes that window; the
			// chosen action then runs with the model from the failure args.
			window.DialogResult = true;
			_removeSingleStepAction(_args.Model);
		}

		private void RemoveAllStates(Window window)
		{
			window.DialogResult = true;
			_removeAllStepsAction(_args.Model);
		}

		private void MoveImageToTrash(Window window)
		{
			window.DialogResult = true;
			_moveImageToTrashAction(_args.Model);
		}

		private void CloseApplication(Window window)
		{
			window.DialogResult = true;
			_closeApplicationAction(_args.Model);
		}
	}
}
