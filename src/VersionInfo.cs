/// <summary>
/// Build identification constants held as strings: a revision number, a build host name and a
/// combined description line.
/// </summary>
struct VersionInfo
{
    public const string SvnVersion = "118081";
    public const string Hostname = "LT-BUILDHOST-22";
    public const string SvnBaseVersion = "118081";
    public const string SvnBaseVersionDiv = "11";
    public const string SvnBaseVersionMod = "808";
    public const string Descr = "LT-BUILDHOST-22 / vs2019 / 118081";
}
