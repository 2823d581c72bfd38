// Stand-in for the build kit's BuildEnv (global namespace): the product id and version of this build.
public class BuildEnv
{
    public static BuildEnv instance { get; } = new BuildEnv();

    /// <summary>The plain product id; a dev build's id would contain "dev".</summary>
    public string GetBuildProductId() => "geometry";

    public string GetFullVersionNumber() => UnityEngine.Application.version;
}
