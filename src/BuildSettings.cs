/*
 * Holds build-time switches; BuildConfigurator reads BuildType when it first creates its instance.
 */
using UnityEngine;

public class BuildSettings : Singleton<BuildSettings>
{
    public BuildConfigurator.BuildType BuildType;
    public bool DeveloperBuild = false;
    public bool ShowFPS = false;
    public bool ShowFakeAdBanner = false;
    public bool MissionsUnlocked = false;
    public bool HellUnlocked = false;
    public bool StatisticsCollection = false;

    
}
