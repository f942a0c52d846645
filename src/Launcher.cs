/*
 * Starts the program once per process name. TryStart fills the static AppState with settings read
 * from the registry, folders, sound channels and message texts, then names the title scene as the
 * first one and returns true. It returns false early when another copy is running, or when Shift
 * alone is held; in that case it only lets the user pick a profile folder and saves that choice.
 * ProcessSlot, ChooseSlotSource, CheckSlot and RefreshSlots ask the user how the voice and image
 * slots get their files, and keep the answer in Settings.SlotSources and SlotLabels, indexed by
 * slot number.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

public sealed class Launcher
{
	public bool TryStart(int mode)
	{
		// The lookup includes this process itself, so a count above one means another copy with
		// the same process name is already running; nothing in AppState is set then.
		if (System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length > 1)
		{
			return false;
		}
		AppState.NoSound = false;
		AppState.DebugMode = 0;
		AppState.ProfileName = Profile.Name;
		AppState.StartMode = mode;
		AppState.aag = false;
		// Settings.SaveSettings writes ProgramFolder, so it must be set before any save below can
		// happen.
		AppState.ProgramFolder = Application.StartupPath;
		// The base folder is the parent of the startup folder, kept as a literal ".." segment, so
		// data is looked up in a data folder beside the startup folder.
		AppState.BaseFolder = Application.StartupPath + "\\..";
		AppState.Settings = new RegistrySettings();
		// BaseKeyName must be set before OpenKeys, which builds every registry key path from it;
		// OpenKeys resets all fields and LoadSettings then fills them from the registry.
		AppState.Settings.BaseKeyName = AppState.ProfileName;
		AppState.Settings.OpenKeys();
		AppState.Settings.LoadSettings();
		// Shift without Ctrl opens only the profile chooser; the choice is written back together
		// with the settings just loaded, and false is returned so the caller does not go on
		// starting.
		if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift && (Control.ModifierKeys & Keys.Control) != Keys.Control)
		{
			SelectionDialog dialog = new SelectionDialog();
			dialog.Items = AppState.GetProfileFolders();
			dialog.ShowDialog();
			if (dialog.DialogResult == DialogResult.OK)
			{
				AppState.Settings.SelectedProfile = dialog.SelectedItem;
				AppState.Settings.SaveSettings();
			}
			dialog.Dispose();
			return false;
		}
		AppState.Scene = new SceneState();
		AppState.Logger = new LogFile();
		AppState.Initialize();
		bool needsDefault = false;
		// An empty or no longer existing profile falls back to the first folder in the list; with
		// no folders at all, the stored name stays as it is.
		if (AppState.Settings.SelectedProfile == string.Empty)
		{
			needsDefault = true;
		}
		else if (AppState.IsProfileMissing(AppState.Settings.SelectedProfile))
		{
			needsDefault = true;
		}
		if (needsDefault)
		{
			List<string> folders = AppState.GetProfileFolders();
			if (folders.Count > 0)
			{
				AppState.Settings.SelectedProfile = folders[0];
			}
		}
		// Example: startup folder X\bin and profile p1 give X\bin\..\data\p1, with patch folder
		// X\bin\..\data\p1\patch.
		AppState.ProfileFolder = AppState.BaseFolder + "\\data\\" + AppState.Settings.SelectedProfile;
		AppState.PatchFolder = AppState.ProfileFolder + "\\patch";
		AppState.Navigation = new SoundChannel();
		AppState.Images = new SoundChannel();
		AppState.Session = new SoundChannel();
		AppState.SoundPlayer = new SoundChannel();
		AppState.SoundPlayer.MakeEffectsChannel();
		// Sound effects and session sounds come from the program folder and images from the
		// profile's image folder. Navigation, team voice, commentator and the voice folder all
		// share the profile's voice folder.
		AppState.SoundPlayer.Folder = AppState.ProgramFolder + "\\";
		AppState.Session.Folder = AppState.ProgramFolder + "\\";
		AppState.Images.Folder = AppState.ProfileFolder + "\\image\\";
		AppState.Navigation.Folder = AppState.ProfileFolder + "\\voice\\";
		AppState.TeamVoice = new SoundChannel();
		AppState.TeamVoice.Folder = AppState.Navigation.Folder;
		AppState.Commentator = new SoundChannel();
		AppState.Commentator.Folder = AppState.Navigation.Folder;
		AppState.Voices = new VoiceFolder();
		AppState.Voices.SetFolder(AppState.Navigation.Folder);
		AppState.Messages = new TextTable();
		AppState.Messages.Load(AppState.ProfileFolder + "\\text\\strings_system.utf");
		// Everything built from UserFolder below (the game config file and the temp and bgm config
		// folders) depends on this call coming first.
		AppState.UserFolder = CreateAppDataFolder(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
		AppState.GameConfigFile = AppState.UserFolder + "\\game_config.xml";
		AppState.Images.GetLayouts();
		AppState.Navigation.GetLayouts();
		// Ctrl with Shift sets AppState.DebugMode to 1; Ctrl alone asks for the voice and image slot
		// layouts.
		if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
		{
			if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
			{
				AppState.DebugMode = 1;
				System.Windows.Forms.MessageBox.Show(AppState.Messages.GetText(13, 1));
			}
			else
			{
				ProcessSlot(AppState.VoiceSlot);
				ProcessSlot(AppState.ImageSlotNumber);
			}
		}
		// The question is asked only when the stored PlayCount is 0, with the second button
		// preselected; Yes turns on AutoRestore. PlayCount is then replaced in memory by the start
		// mode.
		if (AppState.Settings.PlayCount == 0 && System.Windows.Forms.MessageBox.Show(AppState.Messages.GetText(9, 1), string.Empty, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
		{
			AppState.Settings.AutoRestore = true;
		}
		AppState.Settings.PlayCount = AppState.StartMode;
		AppState.TempFolder = CreateTempFolder();
		AppState.BgmConfigFolder = CreateBgmConfigFolder();
		AppState.DataPath = AppState.BgmConfigFolder + "\\";
		// In debug mode the user's game_config.xml is deleted through the logger before the title
		// scene is named.
		if (AppState.DebugMode == 1)
		{
			AppState.Logger.DeleteFile(AppState.GameConfigFile);
		}
		AppState.Logger.Write("./u/" + Profile.Name);
		AppState.CurrentInputMode = InputMode.Keyboard;
		AppState.Scene.Name = "game_title";
		return true;
	}

	/// <summary>
	/// Builds AppData\ElteTo\BaseKeyName; CreateDirectory does nothing when the folder already
	/// exists.
	/// </summary>
	private string CreateAppDataFolder(string baseFolder)
	{
		string folder = baseFolder + "\\ElteTo";
		System.IO.Directory.CreateDirectory(folder);
		string userFolder = folder + "\\" + AppState.ProfileName;
		System.IO.Directory.CreateDirectory(userFolder);
		return userFolder;
	}

	/// <summary>
	/// Needs AppState.UserFolder, so this runs only after CreateAppDataFolder.
	/// </summary>
	private string CreateBgmConfigFolder()
	{
		string folder = AppState.UserFolder + "\\bgm_config";
		System.IO.Directory.CreateDirectory(folder);
		System.IO.Directory.CreateDirectory(folder + "\\cue");
		return folder;
	}

	private string CreateTempFolder()
	{
		string folder = AppState.UserFolder + "\\temp";
		System.IO.Directory.CreateDirectory(folder);
		return folder;
	}

	/// <summary>
	/// Picks the title and channel for the slot: the voice slot uses text 50/1 and the navigation
	/// channel, the image slot uses text 50/2 and the image channel. Any other slot returns false
	/// without asking; if both slot numbers were equal, the image result would be returned.
	/// </summary>
	public bool ProcessSlot(int slot)
	{
		bool result = false;
		if (slot == AppState.VoiceSlot)
		{
			result = ChooseSlotSource(GetTextOrDefault(50, 1, "デフォルト"), AppState.Navigation, slot);
		}
		if (slot == AppState.ImageSlotNumber)
		{
			result = ChooseSlotSource(GetTextOrDefault(50, 2, "デフォルト"), AppState.Images, slot);
		}
		return result;
	}

	/// <summary>
	/// Falls back to the given text when the message table yields an empty string for the group and
	/// index.
	/// </summary>
	private string GetTextOrDefault(int group, int index, string fallback)
	{
		string text = AppState.Messages.GetText(group, index);
		if (text == string.Empty)
		{
			text = fallback;
		}
		return text;
	}

	/// <summary>
	/// Offers up to three choices in order, each as a yes/no question: keep files together (asked
	/// only when the channel has several layouts), pick a layout from a list, or split files. The
	/// first accepted choice sets the channel's slot source, stores it in
	/// Settings.SlotSources[slot] and returns true. Declining all three returns false and leaves
	/// the settings unchanged. slot must be 0 to 9, the size of the settings arrays.
	/// </summary>
	public bool ChooseSlotSource(string title, SoundChannel source, int slot)
	{
		AppState.SetQuestionTitle(title);
		if (source.HasSeveralLayouts() && AppState.Ask(GetTextOrDefault(51, 1, "ファイル分けしない")))
		{
			source.SetSlotSource(AppState.SlotTogether);
			AppState.Settings.SlotSources[slot] = AppState.SlotTogether;
			return true;
		}
		if (AppState.Ask(GetTextOrDefault(51, 2, "ファイルが複数あるので設定ファイルから選択する")))
		{
			List<SlotLayouts.Layout> entries = source.GetLayouts();
			// An empty layout list ends the method with false, without asking the split question.
			if (entries.Count == 0)
			{
				return false;
			}
			SelectionDialog dialog = new SelectionDialog();
			for (int i = 0; i < entries.Count; i++)
			{
				dialog.Items.Add(entries[i].Label);
			}
			dialog.SetTitle(title);
			dialog.ShowDialog();
			dialog.Dispose();
			// Cancel, or no selected row, falls through to the split question. Only this path
			// stores a label, the chosen item's text, in SlotLabels.
			if (dialog.DialogResult == DialogResult.OK && dialog.SelectedIndex > -1)
			{
				SlotLayouts.Layout entry = entries[dialog.SelectedIndex];
				source.SetLayout(entry);
				source.SetSlotSource(AppState.SlotLayout);
				AppState.Settings.SlotSources[slot] = AppState.SlotLayout;
				AppState.Settings.SlotLabels[slot] = dialog.SelectedItem;
				return true;
			}
		}
		if (AppState.Ask(GetTextOrDefault(51, 3, "ファイル分けする ※注意")))
		{
			source.SetSlotSource(AppState.SlotSplit);
			AppState.Settings.SlotSources[slot] = AppState.SlotSplit;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Asks about a slot only while its stored source is still 0, the value OpenKeys and LoadSlots
	/// give when nothing was stored, and only when the channel reports no several layouts. Slots
	/// other than the image slot are checked against the navigation channel.
	/// </summary>
	public void CheckSlot(int slot)
	{
		SoundChannel source = AppState.Navigation;
		if (slot == AppState.ImageSlotNumber)
		{
			source = AppState.Images;
		}
		if (source != null && !source.HasSeveralLayouts() && AppState.Settings.SlotSources[slot] == 0)
		{
			ProcessSlot(slot);
		}
	}

	/// <summary>
	/// Runs the checks first, so a slot answered just now is already in Settings when its source
	/// and label are passed on to the channel.
	/// </summary>
	public void RefreshSlots()
	{
		CheckSlot(AppState.VoiceSlot);
		CheckSlot(AppState.ImageSlotNumber);
		AppState.Navigation.SetSlot(AppState.Settings.SlotSources[AppState.VoiceSlot], AppState.Settings.SlotLabels[AppState.VoiceSlot]);
		AppState.Images.SetSlot(AppState.Settings.SlotSources[AppState.ImageSlotNumber], AppState.Settings.SlotLabels[AppState.ImageSlotNumber]);
	}
}
