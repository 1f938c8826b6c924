namespace TelriDor.Versions;

/// <summary>
/// Every member is a const string, so the compiler copies each value into any assembly that
/// references it, and those assemblies must be rebuilt to see a change. PackageVersion holds
/// BuildTime's date as two-digit year, month and day.
/// </summary>
public static class BuildVersion
{
    /// <summary>
    /// 是否是OEM版本，OEM版本 = “OEM”，否则为”“
    /// </summary>
    public const string IsOEM = "";

    /// <summary>
    /// SVN リビジョン
    /// </summary>
    public const string Revision = "8746";

    /// <summary>
    /// リリース日　年.月.日
    /// </summary>
    public const string ReleaseTime = "2025.12.01";

    /// <summary>
    /// ソフトウェアバージョン　
    /// 主バージョン．
    /// 副バージョン．
    /// ビルド番号．
    /// リビジョン
    /// </summary>
    public const string ProductVersion = "7.3.0.0";

    /// <summary>
    /// コンパイル時間　年-月-日 時:分:秒.ミリ秒
    /// </summary>
    public const string BuildTime = "2026-09-15 14:10:28.738";

    /// <summary>
    /// パッケージ時間 (年月日)
    /// </summary>
    public const string PackageVersion = "260915";

    /// <summary>
    /// バージョン更新者
    /// </summary>
    public const string LastChangedAuthor = "devuser";

    /// <summary>
    /// 最近で更新時刻
    /// </summary>
    public const string LastChangedDate = "2025-11-11 11:40:22 +0800 (周二, 11 11月 2025)";
}
