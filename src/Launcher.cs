using System;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// Starts the game once per process name and fills AppState; TryStart returns false when a copy is
/// already running or after the Shift-only profile chooser.
/// </summary>
public sealed class Launcher
{
	public bool TryStart(int mode)
	{
		// GetProcessesByName includes this process, so more than one means another copy runs.
		if (System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length > 1)
		{
			return false;
		}
		AppState.aaf = false;
		AppState.aab = 0;
		AppState.yy = Profile.pi;
		AppState.zy = mode;
		AppState.aag = false;
		AppState.yz = Application.StartupPath;
		// Game data sits one folder above the startup folder.
		AppState.ze = Application.StartupPath + "\\..";
		AppState.ScrollState = new RegistrySettings();
		AppState.ScrollState.BaseKeyName = AppState.yy;
		AppState.ScrollState.OpenKeys();
		AppState.ScrollState.LoadSettings();
		// Shift without Ctrl only opens the profile chooser and saves the choice; the game does
		// not start.
		if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift && (Control.ModifierKeys & Keys.Control) != Keys.Control)
		{
			SelectionDialog dialog = new SelectionDialog();
			dialog.Items = AppState.axa();
			dialog.ShowDialog();
			if (dialog.DialogResult == DialogResult.OK)
			{
				AppState.ScrollState.SelectedProfile = dialog.SelectedItem;
				AppState.ScrollState.SaveSettings();
			}
			dialog.Dispose();
			return false;
		}
		AppState.zz = new dr();
		AppState.Logger = new aw();
		AppState.aah();
		bool needsDefault = false;
		// An empty profile falls back to the first listed data folder; if none exist, it stays
		// empty.
		if (AppState.ScrollState.SelectedProfile == string.Empty)
		{
			needsDefault = true;
		}
		else if (AppState.aah(AppState.ScrollState.SelectedProfile))
		{
			needsDefault = true;
		}
		if (needsDefault)
		{
			List<string> folders = AppState.axa();
			if (folders.Count > 0)
			{
				AppState.ScrollState.SelectedProfile = folders[0];
			}
		}
		// Image and voice folders, text strings and the patch folder all hang off this data
		// folder, so the profile must be settled first.
		AppState.zc = AppState.ze + "\\data\\" + AppState.ScrollState.SelectedProfile;
		AppState.zd = AppState.zc + "\\patch";
		AppState.Navigation = new cl();
		AppState.zv = new cl();
		AppState.Session = new cl();
		AppState.SoundPlayer = new cl();
		AppState.SoundPlayer.axe();
		AppState.SoundPlayer.abk = AppState.yz + "\\";
		AppState.Session.abk = AppState.yz + "\\";
		AppState.zv.abk = AppState.zc + "\\image\\";
		AppState.Navigation.abk = AppState.zc + "\\voice\\";
		AppState.TeamVoice = new cl();
		AppState.TeamVoice.abk = AppState.Navigation.abk;
		AppState.Commentator = new cl();
		AppState.Commentator.abk = AppState.Navigation.abk;
		AppState.aae = new dv();
		AppState.aae.aql(AppState.Navigation.abk);
		AppState.Messages = new bq();
		AppState.Messages.tc(AppState.zc + "\\text\\strings_system.utf");
		AppState.zf = CreateAppDataFolder(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
		AppState.zg = AppState.zf + "\\game_config.xml";
		AppState.zv.abn();
		AppState.Navigation.abn();
		// Ctrl with Shift sets AppState.aab to 1; Ctrl alone asks for the voice and image slot
		// layouts.
		if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
		{
			if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
			{
				AppState.aab = 1;
				System.Windows.Forms.MessageBox.Show(AppState.Messages.GetText(13, 1));
			}
			else
			{
				ProcessSlot(AppState.zo);
				ProcessSlot(AppState.zp);
			}
		}
		// The question is asked only while PlayCount is still 0, before it is overwritten with the
		// mode.
		if (AppState.ScrollState.PlayCount == 0 && System.Windows.Forms.MessageBox.Show(AppState.Messages.GetText(9, 1), string.Empty, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
		{
			AppState.ScrollState.AutoRestore = true;
		}
		AppState.ScrollState.PlayCount = AppState.zy;
		AppState.za = CreateTempFolder();
		AppState.zb = CreateBgmConfigFolder();
		AppState.DataPath = AppState.zb + "\\";
		if (AppState.aab == 1)
		{
			AppState.Logger.pg(AppState.zg);
		}
		AppState.Logger.Write("./u/" + Profile.pi);
		AppState.CurrentInputMode = InputMode.Keyboard;
		AppState.zz.apm = "game_title";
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
		string userFolder = folder + "\\" + AppState.yy;
		System.IO.Directory.CreateDirectory(userFolder);
		return userFolder;
	}

	/// <summary>
	/// Needs AppState.zf, so this runs only after CreateAppDataFolder.
	/// </summary>
	private string CreateBgmConfigFolder()
	{
		string folder = AppState.zf + "\\bgm_config";
		System.IO.Directory.CreateDirectory(folder);
		System.IO.Directory.CreateDirectory(folder + "\\cue");
		return folder;
	}

	private string CreateTempFolder()
	{
		string folder = AppState.zf + "\\temp";
		System.IO.Directory.CreateDirectory(folder);
		return folder;
	}

	public bool ProcessSlot(int slot)
	{
		bool result = false;
		if (slot == AppState.zo)
		{
			result = ChooseSlotSource(GetTextOrDefault(50, 1, "デフォルト"), AppState.Navigation, slot);
		}
		if (slot == AppState.zp)
		{
			result = ChooseSlotSource(GetTextOrDefault(50, 2, "デフォルト"), AppState.zv, slot);
		}
		return result;
	}

	/// <summary>
	/// An empty string from the text table falls back to the given default.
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
	/// Offers up to three choices in order: no split, a pick from the list, then split. The first
	/// accepted one is stored in SlotSources; it returns false if all are declined or the list is
	/// empty.
	/// </summary>
	public bool ChooseSlotSource(string title, cl source, int slot)
	{
		AppState.axc(title);
		if (source.abo() && AppState.aai(GetTextOrDefault(51, 1, "ファイル分けしない")))
		{
			source.abn(AppState.zh);
			AppState.ScrollState.SlotSources[slot] = AppState.zh;
			return true;
		}
		if (AppState.aai(GetTextOrDefault(51, 2, "ファイルが複数あるので設定ファイルから選択する")))
		{
			int i = 0;
			List<dd.de> entries = source.abn();
			if (entries.Count == 0)
			{
				return false;
			}
			SelectionDialog dialog = new SelectionDialog();
			for (i = 0; i < entries.Count; i++)
			{
				dialog.Items.Add(entries[i].akg);
			}
			dialog.SetTitle(title);
			dialog.ShowDialog();
			dialog.Dispose();
			// Cancel or no selection drops through to the third choice.
			if (dialog.DialogResult == DialogResult.OK && dialog.SelectedIndex > -1)
			{
				dd.de entry = entries[dialog.SelectedIndex];
				source.abn(entry);
				source.abn(AppState.zj);
				AppState.ScrollState.SlotSources[slot] = AppState.zj;
				AppState.ScrollState.SlotLabels[slot] = dialog.SelectedItem;
				return true;
			}
		}
		if (AppState.aai(GetTextOrDefault(51, 3, "ファイル分けする ※注意")))
		{
			source.abn(AppState.zi);
			AppState.ScrollState.SlotSources[slot] = AppState.zi;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Asks again only when the slot has no stored choice, which is 0.
	/// </summary>
	public void CheckSlot(int slot)
	{
		cl source = AppState.Navigation;
		if (slot == AppState.zp)
		{
			source = AppState.zv;
		}
		if (source != null && !source.abo() && AppState.ScrollState.SlotSources[slot] == 0)
		{
			ProcessSlot(slot);
		}
	}

	public void RefreshSlots()
	{
		CheckSlot(AppState.zo);
		CheckSlot(AppState.zp);
		AppState.Navigation.abn(AppState.ScrollState.SlotSources[AppState.zo], AppState.ScrollState.SlotLabels[AppState.zo]);
		AppState.zv.abn(AppState.ScrollState.SlotSources[AppState.zp], AppState.ScrollState.SlotLabels[AppState.zp]);
	}
}
