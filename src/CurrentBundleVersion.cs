/*
 * Holds the bundle version number and package identifier as static read-only values.
 */
using UnityEngine;

//需要生成AssetBundle包的版本（用于生成AssetBundle文件名）
public static class CurrentBundleVersion
{
    public static readonly uint version = 1500;

    //需要生成包名文件版本
    public static readonly string bundleIdentifier = "com.alvilio.testssw";
}
