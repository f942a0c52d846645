/*
 * Keeps user settings in the current user's registry under Software\BaseKeyName, in a root key and
 * three subkeys. Callers set BaseKeyName, call OpenKeys to create or open the keys and reset every
 * field to its default, then call LoadSettings to read stored values; SaveSettings writes them
 * back. The per-slot arrays hold ten entries each, one registry value per entry, split between the
 * global and the session subkey.
 */
using System.Windows.Forms;
using Microsoft.Win32;

internal sealed class RegistrySettings
{
	/// <summary>
	/// Holds most single values; the other three keys are its subkeys, named by appending the
	/// suffixes below.
	/// </summary>
	private RegistryKey rootKey;

	private RegistryKey gameKey;

	private RegistryKey globalKey;

	private RegistryKey sessionKey;

	private string gameKeySuffix = "\\profileGame";

	private string globalKeySuffix = "\\profileGlobal";

	private string sessionKeySuffix = "\\sessionScene";

	public string UserName;

	public string UserToken;

	public int Rank;

	public string Field1Value;

	public string Field2Value;

	public string Field3Value;

	public string Field4Value;

	public string Field5Value;

	public string Field6Value;

	public string Field7Value;

	public bool AutoRestore;

	public string SelectedProfile;

	public int PlayCount;

	public int TotalTime;

	public int LastVersion;

	public int LastStatus;

	public int StoredCount;

	public string BaseKeyName;

	/// <summary>
	/// The five slot arrays are parallel: index i of each array is stored as a value whose name
	/// ends in i, for example SlotSources[3] as AutoRun3.
	/// </summary>
	public int[] SlotIds;

	public string[] SlotNames;

	public int[] SlotSources;

	public int[] SlotLimits;

	public string[] SlotLabels;

	/// <summary>
	/// Fixed length of ten; every loop below assumes exactly this size.
	/// </summary>
	public RegistrySettings()
	{
		SlotIds = new int[10];
		SlotNames = new string[10];
		SlotSources = new int[10];
		SlotLimits = new int[10];
		SlotLabels = new string[10];
	}

	/// <summary>
	/// CreateSubKey opens a key that exists or creates it, so a first run needs no set-up. The
	/// field reset happens in memory only; nothing is written here.
	/// </summary>
	public void OpenKeys()
	{
		rootKey = Registry.CurrentUser.CreateSubKey("Software\\" + BaseKeyName);
		globalKey = Registry.CurrentUser.CreateSubKey("Software\\" + BaseKeyName + globalKeySuffix);
		sessionKey = Registry.CurrentUser.CreateSubKey("Software\\" + BaseKeyName + sessionKeySuffix);
		gameKey = Registry.CurrentUser.CreateSubKey("Software\\" + BaseKeyName + gameKeySuffix);
		UserName = string.Empty;
		UserToken = string.Empty;
		Rank = 0;
		Field1Value = string.Empty;
		Field2Value = string.Empty;
		Field3Value = string.Empty;
		Field4Value = string.Empty;
		Field5Value = string.Empty;
		Field6Value = string.Empty;
		Field7Value = string.Empty;
		AutoRestore = false;
		SelectedProfile = string.Empty;
		PlayCount = 0;
		TotalTime = 0;
		LastVersion = 0;
		LastStatus = 0;
		for (int i = 0; i < 10; i++)
		{
			SlotIds[i] = 0;
			SlotNames[i] = string.Empty;
			SlotSources[i] = 0;
			SlotLimits[i] = 0;
			SlotLabels[i] = string.Empty;
		}
	}

	/// <summary>
	/// Each written field goes to the same key and value name that LoadSettings reads it from. Ints
	/// are written as DWORD values and strings as string values; SetValue throws on a null string,
	/// so string fields must not be null here.
	/// </summary>
	public void SaveSettings()
	{
		rootKey.SetValue("FullScreen", UserName);
		rootKey.SetValue("SkipTitle", UserToken);
		rootKey.SetValue("ScreenMode", PlayCount);
		rootKey.SetValue("Player", TotalTime);
		gameKey.SetValue("UserId", Rank);
		gameKey.SetValue("UserName", Field1Value);
		gameKey.SetValue("ProfileDataLocation", Field2Value);
		gameKey.SetValue("TextLanguage", Field3Value);
		gameKey.SetValue("SpeechLanguage", Field4Value);
		gameKey.SetValue("MessageSpeed", Field5Value);
		gameKey.SetValue("Speed", Field6Value);
		gameKey.SetValue("SystemLanguage", Field7Value);
		rootKey.SetValue("UserNameSetting", SelectedProfile);
		// AutoRestore is stored as a DWORD of 1 or 0.
		if (AutoRestore)
		{
			rootKey.SetValue("Hiragana", 1);
		}
		else
		{
			rootKey.SetValue("Hiragana", 0);
		}
		// Writes the startup folder, so AppState.ProgramFolder must be set before saving.
		rootKey.SetValue("CurrentDirectory", AppState.ProgramFolder);
		rootKey.SetValue("DisplayPlayer", LastVersion);
		SaveSlots();
	}

	/// <summary>
	/// Missing values take the given defaults. The casts throw InvalidCastException if a value
	/// exists with another registry type, for example a string where an int is expected.
	/// </summary>
	public void LoadSettings()
	{
		UserName = (string)rootKey.GetValue("FullScreen", string.Empty);
		UserToken = (string)rootKey.GetValue("SkipTitle", string.Empty);
		PlayCount = (int)rootKey.GetValue("ScreenMode", 0);
		TotalTime = (int)rootKey.GetValue("Player", 0);
		Rank = (int)gameKey.GetValue("UserId", 0);
		Field1Value = (string)gameKey.GetValue("UserName", string.Empty);
		Field2Value = (string)gameKey.GetValue("ProfileDataLocation", string.Empty);
		Field3Value = (string)gameKey.GetValue("TextLanguage", string.Empty);
		Field4Value = (string)gameKey.GetValue("SpeechLanguage", string.Empty);
		Field5Value = (string)gameKey.GetValue("MessageSpeed", string.Empty);
		Field6Value = (string)gameKey.GetValue("Speed", string.Empty);
		Field7Value = (string)gameKey.GetValue("SystemLanguage", string.Empty);
		SelectedProfile = (string)rootKey.GetValue("UserNameSetting", string.Empty);
		LastStatus = (int)rootKey.GetValue("LoadingImageMode", 0);
		AutoRestore = false;
		// Any stored number other than 1 reads as false.
		if ((int)rootKey.GetValue("Hiragana", 0) == 1)
		{
			AutoRestore = true;
		}
		LastVersion = (int)rootKey.GetValue("DisplayPlayer", 0);
		LoadSlots();
	}

	public void LoadSlots()
	{
		for (int i = 0; i < 10; i++)
		{
			string name = "InputDeviceId" + i;
			SlotIds[i] = (int)globalKey.GetValue(name, 0);
			name = "DeviceKind" + i;
			SlotNames[i] = (string)globalKey.GetValue(name, string.Empty);
			name = "AutoRun" + i;
			SlotSources[i] = (int)sessionKey.GetValue(name, 0);
			name = "StartPos" + i;
			// Limits default to 100 when the value is absent, although OpenKeys resets them to 0.
			SlotLimits[i] = (int)sessionKey.GetValue(name, 100);
			name = "DialogPreview" + i;
			SlotLabels[i] = (string)sessionKey.GetValue(name, string.Empty);
		}
	}

	/// <summary>
	/// Reads the counter stored as Language in the global subkey, caches it in StoredCount and
	/// returns it; the result is 0 when the value is absent.
	/// </summary>
	public int GetStoredCount()
	{
		StoredCount = (int)globalKey.GetValue("Language", 0);
		return StoredCount;
	}

	/// <summary>
	/// Writes straight to the registry without updating StoredCount.
	/// </summary>
	public void SetCounter(int value)
	{
		globalKey.SetValue("Language", value);
	}

	public void SaveSlots()
	{
		for (int i = 0; i < 10; i++)
		{
			string name = "InputDeviceId" + i;
			globalKey.SetValue(name, SlotIds[i]);
			name = "DeviceKind" + i;
			globalKey.SetValue(name, SlotNames[i]);
			name = "AutoRun" + i;
			sessionKey.SetValue(name, SlotSources[i]);
			name = "StartPos" + i;
			sessionKey.SetValue(name, SlotLimits[i]);
			name = "DialogPreview" + i;
			sessionKey.SetValue(name, SlotLabels[i]);
		}
	}
}
