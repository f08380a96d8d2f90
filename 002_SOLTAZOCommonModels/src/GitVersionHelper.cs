/*
 * Holds the build's version and source-control details as public static string fields on an
 * internal class with no namespace. AppSettings finds the class by the plain name
 * GitVersionInformation through reflection and reads MajorMinorPatch and CommitDate by field name.
 * Renaming the class, putting it in a namespace or renaming those two fields leaves AppSettings at
 * its Unknown defaults.
 */
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Keeps this data-only class out of code coverage figures.
/// </summary>
[ExcludeFromCodeCoverage]
internal static class GitVersionInformation
{
    public static string Major = "2";
    public static string Minor = "25";
    public static string Patch = "1";
    public static string PreReleaseTag = "";
    public static string PreReleaseTagWithDash = "";
    public static string PreReleaseLabel = "";
    public static string PreReleaseLabelWithDash = "";
    public static string PreReleaseNumber = "";
    public static string WeightedPreReleaseNumber = "60000";
    public static string BuildMetaData = "";
    public static string BuildMetaDataPadded = "";
    public static string FullBuildMetaData = "Branch.main.Sha.141f55733d8ed20faf6126d2006d4965fccd6fc0";
    /// <summary>
    /// AppSettings passes this value to the System.Version constructor, so it must keep a form such
    /// as 2.25.1 that Version can parse.
    /// </summary>
    public static string MajorMinorPatch = "2.25.1";
    public static string SemVer = "2.25.1";
    public static string LegacySemVer = "2.25.1";
    public static string LegacySemVerPadded = "2.25.1";
    public static string AssemblySemVer = "2.25.1.0";
    public static string AssemblySemFileVer = "2.25.1.0";
    public static string FullSemVer = "2.25.1";
    public static string InformationalVersion = "2.25.1+Branch.main.Sha.141f55733d8ed20faf6126d2006d4965fccd6fc0";
    public static string BranchName = "main";
    public static string EscapedBranchName = "main";
    public static string Sha = "141f55733d8ed20faf6126d2006d4965fccd6fc0";
    public static string ShortSha = "141f557";
    public static string NuGetVersionV2 = "2.25.1";
    public static string NuGetVersion = "2.25.1";
    public static string NuGetPreReleaseTagV2 = "";
    public static string NuGetPreReleaseTag = "";
    public static string VersionSourceSha = "141f55733d8ed20faf6126d2006d4965fccd6fc0";
    public static string CommitsSinceVersionSource = "0";
    public static string CommitsSinceVersionSourcePadded = "0000";
    public static string UncommittedChanges = "0";
    public static string CommitDate = "2025-01-17";
}
