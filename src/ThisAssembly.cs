using System;
using System.Reflection;

/// <summary>
/// Build metadata. AssemblyConfiguration feeds both the AssemblyDescription and
/// AssemblyConfiguration attributes, so both read "Release". AssemblyInformationalVersion joins the
/// version 1.1.3 with the first ten characters of GitCommitId after a plus sign.
/// </summary>
internal static class ThisAssembly
{
	/// <summary>
	/// The commit date for the repo and project when it was built.
	/// </summary>
	internal static readonly DateTime GitCommitDate = new DateTime(639107282580000000L, DateTimeKind.Utc);
	/// <summary>
	/// The commit ID for the repo and project when it was built.
	/// </summary>
	internal const string GitCommitId = "138f6359b413e77a7df83cb81bca8d8c17909cbd";
	/// <summary>
	/// Indicates whether the current build is a pre-release version according to SemVer.org specification v2.0.0.
	/// </summary>
	internal const bool IsPrerelease = false;
	/// <summary>
	/// Indicates whether the current build is a public release (i.e. the repo is clean).
	/// </summary>
	internal const bool IsPublicRelease = true;
	/// <summary>
	/// Gets the informational version: `1.1.3+138f6359b4`
	/// </summary>
	internal const string AssemblyInformationalVersion = "1.1.3+138f6359b4";
	/// <summary>
	/// Gets the name of the project that was built.
	/// </summary>
	internal const string AssemblyName = "Resto.Front.Api.GetTablePlugin";
	/// <summary>
	/// Gets the root namespace of the assembly that was built.
	/// </summary>
	internal const string RootNamespace = "Resto.Front.Api.GetTablePlugin";
	/// <summary>
	/// Gets the build configuration that produced this build (e.g. Debug or Release).
	/// </summary>
	internal const string AssemblyConfiguration = "Release";
	/// <summary>
	/// Gets the version of the assembly, equal to `1.1.3.5007`
	/// </summary>
	internal const string AssemblyVersion = "1.1.3.5007";
	/// <summary>
	/// Gets the file version of the assembly, equal to `1.1.3.5007`
	/// </summary>
	internal const string AssemblyFileVersion = "1.1.3.5007";
}
