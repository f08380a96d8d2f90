/*
 * Exposes build version information through one shared instance, filled once when the class is
 * first used. The private constructor finds GitVersionInformation in the executing assembly by
 * reflection. It copies the MajorMinorPatch and CommitDate fields into string properties and
 * parses the version into a System.Version. Each piece it cannot read keeps its default, and
 * failures go to Dispatch.Warning instead of being thrown.
 */
using System;
using System.Reflection;

namespace SOLTAZO
{
public class AppSettings
{
    /// <summary>
    /// The singleton instance of the global settings objects
    /// </summary>
    public static readonly AppSettings Instance = new AppSettings();

    /// <summary>
    /// Default text left in GitVersion and GitCommitDate when the matching field cannot be read.
    /// </summary>
    private const String UNKNOWN = "Unknown";

    /// <summary>
    /// Gets the GitVersion string of this current build
    /// </summary>
    /// <returns>The Git Tag name of the this current build in the form of: 2023.1.x</returns>
    public String GitVersion
    {
        get;
        private set;
    } = UNKNOWN;

    public String GitCommitDate
    {
        get;
        private set;
    } = UNKNOWN;

    /// <summary>
    /// Starts as null and stays null unless MajorMinorPatch is found and parses; for example,
    /// "2.25.1" gives Major 2, Minor 25, Build 1.
    /// </summary>
    public Version Version
    {
        get;
        private set;
    } = null!;

    private AppSettings()
    {
        var myAssembly = Assembly.GetExecutingAssembly();

        Type? theType;
        try
        {
            theType = myAssembly.GetType("GitVersionInformation");
        }
        catch
        {
            Dispatch.Warning("GitVersion", WarningLevel.Low, 1, "Failed to retrive application version.");
            // Returning here leaves all three properties at their defaults.
            return;
        }

        if (theType != null)
        {
            var fi = theType.GetField("MajorMinorPatch");
            if (fi != null)
            {
                // The field is static, so no instance is passed to GetValue.
                var result = fi.GetValue(null);
                var strResult = result?.ToString();
                if (strResult != null)
                {
                    GitVersion = strResult;
                    try
                    {
                        Version = new Version(GitVersion);
                    }
                    catch (ArgumentException ex)
                    {
                        Dispatch.Warning("GitVersion", WarningLevel.Low, 1, "Failed parse GitHub Version string to Version object.\r\n" + ex.Message);
                    }
                }
            }

            fi = theType.GetField("CommitDate");
            if (fi != null)
            {
                var result = fi.GetValue(null);
                var strResult = result?.ToString();
                if (strResult != null)
                {
                    GitCommitDate = strResult;
                }
            }
        }
    }
}
}
