public sealed partial class MainForm
{
    public enum PlayMode
    {
        /// <summary>
        /// 未設定 is 0, so a PlayMode field starts with it.
        /// </summary>
        未設定,
        その他,
        リーグ戦,
        チャンピオンズカップ
    }
}
