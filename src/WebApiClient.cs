/*
 * Sends every request as a GET whose query starts from a stored base address and three identity
 * numbers, then adds optional fields only when they are non-empty. LoadSettings fills those fields
 * from ClientIdParts and AppState.Settings; without it the ids go out as 0. SubmitScore stores the
 * server's numeric reply in resultCode, which the ranking and record queries then send back.
 * FetchAndSplitRecords keeps a paging cursor between calls. All HTTP traffic passes through
 * FetchWithRetry and DownloadText, which report any failure as an empty string rather than an
 * exception.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Windows.Forms;

#endregion

/// <summary>
/// Builds query URLs for the ranking service and relays packed data through AppState.Packets.
/// </summary>
public sealed class WebApiClient
{
    #region Constructor
    public WebApiClient()
    {
        this.messages = new List<string>();
        this.counters = new int[2];
    }
    #endregion

    #region Method
    /// <summary>
    /// resultCode starts as the saved Rank, so later queries send that value until SubmitScore
    /// replaces it.
    /// </summary>
    public void LoadSettings()
    {
        this.userId = ClientIdParts.idPartOne;
        this.sessionId = ClientIdParts.idPartTwo;
        this.deviceId = ClientIdParts.idPartThree;
        this.nickname = AppState.Settings.UserName;
        this.clubName = AppState.Settings.Field3Value;
        this.resultCode = AppState.Settings.Rank;
        this.levelText = AppState.Settings.Field6Value;
        this.versionText = AppState.Settings.Field7Value;
        this.tagText = AppState.Settings.Field5Value;
        this.teamName = AppState.Settings.Field1Value;
        this.region = AppState.Settings.Field2Value;
        this.noteText = AppState.Settings.Field4Value;
        this.isLoaded = false;
    }

    /// <summary>
    /// Free-text fields are escaped, while levelText and versionText are appended as they are.
    /// resultCode is sent only when positive and is set to -1 before the reply is read, so any
    /// failure leaves -1 for later queries. Two fixed replies show a message from AppState.Messages
    /// and return false; an empty reply returns false without a message; any other reply is parsed
    /// as the new resultCode.
    /// </summary>
    public bool SubmitScore()
    {
        string url = this.submitUrl;
        url += StringTable.arc(125146376) + this.userId.ToString();
        url += StringTable.arc(125146373) + this.sessionId.ToString();
        url += StringTable.arc(125146386) + this.deviceId.ToString();
        if (this.clubName != string.Empty)
        {
            url += StringTable.arc(125146415) + this.Escape(this.clubName);
        }
        if (this.teamName != string.Empty)
        {
            url += StringTable.arc(125146426) + this.Escape(this.teamName);
        }
        if (this.region != string.Empty)
        {
            url += StringTable.arc(125146443) + this.Escape(this.region);
        }
        if (this.nickname != string.Empty)
        {
            url += StringTable.arc(125146438) + this.Escape(this.nickname);
        }
        if (this.resultCode > 0)
        {
            url += StringTable.arc(125146455) + this.resultCode.ToString();
        }
        url += StringTable.arc(125146464);
        url += StringTable.arc(125146492) + this.levelText;
        url += StringTable.arc(125146248) + this.versionText;
        if (this.tagText != string.Empty)
        {
            url += StringTable.arc(125146244) + this.Escape(this.tagText);
        }
        if (this.noteText != string.Empty)
        {
            url += StringTable.arc(125146283) + this.Escape(this.noteText);
        }
        string response = this.FetchWithRetry(url);
        this.resultCode = -1;
        if (response == StringTable.arc(125146272))
        {
            MessageBox.Show(AppState.Messages.GetText(4, 1));
            return false;
        }
        if (response == StringTable.arc(125146289))
        {
            MessageBox.Show(AppState.Messages.GetText(4, 2));
            return false;
        }
        if (response == string.Empty)
        {
            return false;
        }
        // int.Parse throws FormatException for a reply that is not a plain integer, and resultCode
        // stays -1.
        this.resultCode = int.Parse(response);
        return true;
    }

    /// <summary>
    /// An empty name makes RegisterWithName leave out the name parameter.
    /// </summary>
    public bool RegisterAnonymously()
    {
        return this.RegisterWithName(string.Empty);
    }

    /// <summary>
    /// Sends the identity numbers and resultCode to the ranking address; the name is added,
    /// escaped, only when non-empty.
    /// </summary>
    public bool RegisterWithName(string name)
    {
        string url = this.rankingUrl;
        url += StringTable.arc(125146376) + this.userId.ToString();
        url += StringTable.arc(125146373) + this.sessionId.ToString();
        url += StringTable.arc(125146386) + this.deviceId.ToString();
        url += StringTable.arc(125146307) + this.resultCode.ToString();
        url += StringTable.arc(125146328);
        if (name != string.Empty)
        {
            url += StringTable.arc(125146283) + this.Escape(name);
        }
        // Sends two requests that differ only in the final suffix; both must get a reply.
        string first = this.FetchWithRetry(url + StringTable.arc(125146324));
        string second = this.FetchWithRetry(url + StringTable.arc(125146343));
        return first != string.Empty && second != string.Empty;
    }

    /// <summary>
    /// Same empty-name shortcut: FetchRankingFor then leaves out the name parameter.
    /// </summary>
    public string FetchRanking()
    {
        return this.FetchRankingFor(string.Empty);
    }

    /// <summary>
    /// Returns the raw reply body, or an empty string when FetchWithRetry fails.
    /// </summary>
    public string FetchRankingFor(string name)
    {
        string url = this.rankingUrl;
        url += StringTable.arc(125146376) + this.userId.ToString();
        url += StringTable.arc(125146373) + this.sessionId.ToString();
        url += StringTable.arc(125146386) + this.deviceId.ToString();
        url += StringTable.arc(125146307) + this.resultCode.ToString();
        if (name != string.Empty)
        {
            url += StringTable.arc(125146283) + this.Escape(name);
        }
        url += StringTable.arc(125146464);
        return this.FetchWithRetry(url);
    }

    /// <summary>
    /// Like FetchRankingFor without a name, except that it ends with the first suffix
    /// RegisterWithName uses instead of the common closing suffix.
    /// </summary>
    public string FetchRankingSummary()
    {
        string url = this.rankingUrl;
        url += StringTable.arc(125146376) + this.userId.ToString();
        url += StringTable.arc(125146373) + this.sessionId.ToString();
        url += StringTable.arc(125146386) + this.deviceId.ToString();
        url += StringTable.arc(125146307) + this.resultCode.ToString();
        url += StringTable.arc(125146324);
        return this.FetchWithRetry(url);
    }

    public string FetchPage(int page)
    {
        return this.FetchPageFor(page, string.Empty);
    }

    /// <summary>
    /// Passes page -1, which FetchPageFor treats as no page, so the query is by name alone.
    /// </summary>
    public string FetchByName(string name)
    {
        return this.FetchPageFor(-1, name);
    }

    /// <summary>
    /// Page 0 is still sent; only negative pages are left out.
    /// </summary>
    public string FetchPageFor(int page, string name)
    {
        string url = this.rankingUrl;
        url += StringTable.arc(125146376) + this.userId.ToString();
        url += StringTable.arc(125146373) + this.sessionId.ToString();
        url += StringTable.arc(125146386) + this.deviceId.ToString();
        url += StringTable.arc(125146307) + this.resultCode.ToString();
        url += StringTable.arc(125146355);
        if (name != string.Empty)
        {
            url += StringTable.arc(125146283) + this.Escape(name);
        }
        if (page > -1)
        {
            url += StringTable.arc(125146127) + page.ToString();
        }
        return this.FetchWithRetry(url);
    }

    /// <summary>
    /// Returns the server's reply to the base address plus the identity query, not the URL itself.
    /// </summary>
    public string BuildBaseUrl()
    {
        string url = this.AppendIdParts(this.baseUrl);
        return this.FetchWithRetry(url);
    }

    /// <summary>
    /// Reads ClientIdParts directly instead of the copies made by LoadSettings, and appends
    /// Profile.Name without escaping.
    /// </summary>
    public string AppendIdParts(string url)
    {
        url += StringTable.arc(125146376) + ClientIdParts.idPartOne.ToString();
        url += StringTable.arc(125146373) + ClientIdParts.idPartTwo.ToString();
        url += StringTable.arc(125146386) + ClientIdParts.idPartThree.ToString();
        url += StringTable.arc(125146116) + Profile.Name;
        return url;
    }

    /// <summary>
    /// Only builds the address and makes no request: kind 2 picks the alternate template, any other
    /// kind the default one.
    /// </summary>
    public string GetTemplateUrl(int kind)
    {
        string url = this.AppendIdParts(this.templateUrl);
        if (kind == 2)
        {
            url = this.AppendIdParts(this.alternateTemplateUrl);
        }
        return url;
    }

    /// <summary>
    /// Sends nine numbers and six texts in a fixed order after the identity query. The texts go in
    /// as given, while club, team and region are escaped and skipped when empty. Success means the
    /// reply equals one fixed string. Either way a message from AppState.Messages is shown, so the
    /// call waits until the dialog is closed.
    /// </summary>
    public bool SubmitDetailedRecord(int value1, int value2, int value3, int value4, int value5, int value6, int value7, int value8, int value9, string text1, string text2, string text3, string text4, string text5, string text6)
    {
        string url = this.AppendIdParts(this.recordUrl);
        url += StringTable.arc(125146155) + value1.ToString();
        url += StringTable.arc(125146144) + value2.ToString();
        url += StringTable.arc(125146172) + value3.ToString();
        url += StringTable.arc(125146184) + value4.ToString();
        url += StringTable.arc(125146180) + value5.ToString();
        url += StringTable.arc(125146193) + value6.ToString();
        url += StringTable.arc(125146221) + value7.ToString();
        url += StringTable.arc(125146233) + value8.ToString();
        url += StringTable.arc(125146229) + value9.ToString();
        url += StringTable.arc(125148033) + text1;
        url += StringTable.arc(125148060) + text2;
        url += StringTable.arc(125148079) + text3;
        url += StringTable.arc(125148090) + text4;
        url += StringTable.arc(125148085) + text5;
        url += StringTable.arc(125148096) + text6;
        if (this.clubName != string.Empty)
        {
            url += StringTable.arc(125146415) + this.Escape(this.clubName);
        }
        if (this.teamName != string.Empty)
        {
            url += StringTable.arc(125146426) + this.Escape(this.teamName);
        }
        if (this.region != string.Empty)
        {
            url += StringTable.arc(125146443) + this.Escape(this.region);
        }
        if (this.FetchWithRetry(url) != StringTable.arc(125148124))
        {
            MessageBox.Show(AppState.Messages.GetText(5, 7));
            return false;
        }
        MessageBox.Show(AppState.Messages.GetText(5, 6));
        return true;
    }

    /// <summary>
    /// The first call sends no cursor, because cursor starts at -1, and a cursor of 0 or less is
    /// never sent. The first backslash-separated part of each reply becomes the next cursor: for
    /// 12\a\b, cursor becomes 12 and the result is a and b. A reply without a backslash gives an
    /// empty array but still sets cursor from the whole text.
    /// </summary>
    public string[] FetchAndSplitRecords()
    {
        string url = this.recordsUrl;
        string[] records = new string[0];
        url += StringTable.arc(125146376) + this.userId.ToString();
        url += StringTable.arc(125146373) + this.sessionId.ToString();
        url += StringTable.arc(125146386) + this.deviceId.ToString();
        url += StringTable.arc(125146307) + this.resultCode.ToString();
        if (this.cursor > 0)
        {
            url += StringTable.arc(125148139) + this.cursor.ToString();
        }
        url += StringTable.arc(125146464);
        string[] parts = this.FetchWithRetry(url).Split(new char[] { '\\' });
        this.cursor = Geometry.ParseInt(parts[0]);
        if (parts.Length < 2)
        {
            return records;
        }
        records = new string[parts.Length - 1];
        for (int i = 0; i < parts.Length - 1; i++)
        {
            records[i] = parts[i + 1];
        }
        return records;
    }

    public string FetchRecordsBy(string name, int page)
    {
        return this.FetchRecordsPaged(name, page, 0);
    }

    public string FetchRecordsRange(int page, int offset)
    {
        return this.FetchRecordsPaged(string.Empty, page, offset);
    }

    /// <summary>
    /// The name here uses a different StringTable key from the ranking queries. page, a fixed
    /// suffix and offset are always sent, even when 0.
    /// </summary>
    public string FetchRecordsPaged(string name, int page, int offset)
    {
        string url = this.recordsUrl;
        url += StringTable.arc(125146376) + this.userId.ToString();
        url += StringTable.arc(125146373) + this.sessionId.ToString();
        url += StringTable.arc(125146386) + this.deviceId.ToString();
        url += StringTable.arc(125146307) + this.resultCode.ToString();
        if (name != string.Empty)
        {
            url += StringTable.arc(125148128) + this.Escape(name);
        }
        url += StringTable.arc(125148156) + page.ToString();
        url += StringTable.arc(125146343);
        url += StringTable.arc(125147913) + offset.ToString();
        return this.FetchWithRetry(url);
    }

    /// <summary>
    /// Lays out kind, value and then the payload as one int array before Geometry.ToBytes converts
    /// it; Unpack reverses this layout.
    /// </summary>
    private byte[] Pack(int kind, int value, int[] payload)
    {
        int[] all = new int[payload.Length + 2];
        all[0] = kind;
        all[1] = value;
        for (int i = 0; i < payload.Length; i++)
        {
            all[i + 2] = payload[i];
        }
        return Geometry.ToBytes(all);
    }

    /// <summary>
    /// Needs at least two ints from Geometry.ToInts; with fewer, the payload size is negative and
    /// the allocation throws. With exactly two, the payload is empty.
    /// </summary>
    private int[] Unpack(ref int kind, ref int value, byte[] bytes)
    {
        int[] all = Geometry.ToInts(bytes);
        kind = all[0];
        value = all[1];
        int[] payload = new int[all.Length - 2];
        for (int i = 2; i < all.Length; i++)
        {
            payload[i - 2] = all[i];
        }
        return payload;
    }

    /// <summary>
    /// Always returns an empty string; delivery goes through AppState.Packets.Send with 0 as its
    /// second argument.
    /// </summary>
    public string SendPacked(int kind, int value, int[] payload)
    {
        byte[] bytes = this.Pack(kind, value, payload);
        AppState.Packets.Send(bytes, 0);
        return string.Empty;
    }

    /// <summary>
    /// Reads the oldest received packet, or returns false when none is queued. kind and value come
    /// from the packet itself. For kinds 15 and 11, each byte becomes one int and first and second
    /// are left unchanged. Other kinds are unpacked, so the packed header goes into first and
    /// second and payload gets the rest. The packet is removed only after a successful read.
    /// </summary>
    public bool TryReceivePacked(ref int kind, ref int value, ref int first, ref int second, ref int[] payload)
    {
        if (AppState.Packets.Received.Count < 1)
        {
            return false;
        }
        PacketChannel.Packet packet = AppState.Packets.Received[0];
        kind = packet.Kind;
        value = packet.Value;
        byte[] bytes = packet.Bytes;
        payload = new int[bytes.Length];
        if (kind == 15 || kind == 11)
        {
            // Array.Copy widens each byte to an int, so payload has one entry per byte, each from
            // 0 to 255.
            Array.Copy(bytes, payload, bytes.Length);
        }
        else
        {
            payload = this.Unpack(ref first, ref second, bytes);
        }
        AppState.Packets.Received.RemoveAt(0);
        return true;
    }

    /// <summary>
    /// Uri.EscapeDataString percent-encodes characters such as spaces and &amp; so that they stay
    /// inside one query value.
    /// </summary>
    private string Escape(string text)
    {
        return Uri.EscapeDataString(text);
    }

    /// <summary>
    /// Expects replies shaped as length,body. A body whose length matches is returned; a mismatch
    /// returns an empty string at once, without retrying. An empty reply also ends the loop at once
    /// and comes back empty. Only a reply with no comma, or with one at the very start, is fetched
    /// again, up to five attempts, after which the result is empty. Example: 5,hello gives hello,
    /// while 6,hello gives an empty string.
    /// </summary>
    public string FetchWithRetry(string url)
    {
        string response = string.Empty;
        int attempt = 0;
        for (; attempt < 5; attempt++)
        {
            response = this.DownloadText(url);
            if (response == string.Empty)
            {
                break;
            }
            int comma = response.IndexOf(',');
            if (comma > 0)
            {
                int length = Geometry.ParseInt(response.Substring(0, comma));
                response = response.Substring(comma + 1);
                if (length == response.Length)
                {
                    break;
                }
                return string.Empty;
            }
        }
        if (attempt == 5)
        {
            return string.Empty;
        }
        return response;
    }

    /// <summary>
    /// Any exception, from creating the request to reading the stream, is caught and returned as an
    /// empty string, which FetchWithRetry passes on as a failed fetch. The body is decoded with a
    /// named encoding from StringTable and trimmed of surrounding whitespace.
    /// </summary>
    public string DownloadText(string url)
    {
        string result = string.Empty;
        string text = string.Empty;
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.UserAgent = StringTable.arc(125146806);
            using (WebResponse response = request.GetResponse())
            {
                Stream stream = response.GetResponseStream();
                if (stream != null)
                {
                    text = new StreamReader(stream, Encoding.GetEncoding(StringTable.arc(125151394))).ReadToEnd();
                    stream.Close();
                }
            }
            text = text.Trim();
            result = text;
        }
        catch
        {
        }
        return result;
    }
    #endregion

    #region Field
    public int userId;
    public int sessionId;
    public int deviceId;
    public int sequence;
    public int revision;
    /// <summary>
    /// Starts as the saved Rank and becomes the server's number after SubmitScore, or -1 on
    /// failure; the ranking and record queries send it.
    /// </summary>
    public int resultCode;
    public bool isLoaded;
    public bool isDirty;
    private List<string> messages;
    public int[] counters;
    private string submitUrl = ServerAddresses.SubmitUrl;
    private string rankingUrl = ServerAddresses.RankingUrl;
    private string recordsUrl = ServerAddresses.RecordsUrl;
    private string extraUrl = ServerAddresses.ExtraUrl;
    private string baseUrl = ServerAddresses.BaseUrl;
    private string primaryValue = StringConstants.PrimaryValue;
    private string secondaryValue = StringConstants.SecondaryValue;
    private string recordUrl = PresetCodes.RecordUrl;
    private string templateUrl = PresetCodes.TemplateUrl;
    private string alternateTemplateUrl = PresetCodes.AlternateTemplateUrl;
    /// <summary>
    /// -1 means no cursor yet; FetchAndSplitRecords overwrites it from every reply.
    /// </summary>
    public int cursor = -1;
    public string nickname = string.Empty;
    public string clubName = string.Empty;
    public string teamName = string.Empty;
    public string region = string.Empty;
    public string levelText = string.Empty;
    public string versionText = string.Empty;
    public string tagText = string.Empty;
    public string noteText = string.Empty;
    #endregion
}
