/*
 * Reports whether the device looks rooted by running four checks in order and stopping at the
 * first positive one. The checks are test-keys in the build tags, a Superuser.apk file, an su
 * binary at one of several fixed paths, and a which lookup for su that prints a path.
 */
using BackendLibrary;
using BackendLibrary.LogFolder;
using Java.IO;
using Java.Lang;
using System;
using System.Linq;
using Exception = System.Exception;

namespace Frontend.Helpers
{
    public static class RootHelper
    {
        public static bool IsDeviceRooted()
        {
            try
            {
                // A Java exception from any check is logged as a warning, and the result is then
                // false.
                return CheckRootMethod1() || CheckRootMethod2() || CheckRootMethod3() || CheckRootMethod4();
            }
            catch (Java.Lang.Exception jlException)
            {
                LpLogger.LOG_W("IsDeviceRooted method exception", jlException);
            }
            return false;
        }

        private static bool CheckRootMethod1()
        {
            string buildTags = global::Android.OS.Build.Tags;
            return buildTags != null && buildTags.Contains("test-keys");
        }

        private static bool CheckRootMethod2()
        {
            var file = new File("/system/app/Superuser.apk");
            return file.Exists();
        }

        private static bool CheckRootMethod3()
        {
            var paths = new string[] { "/sbin/su", "/system/bin/su", "/system/xbin/su", "/data/local/xbin/su", "/data/local/bin/su", "/system/sd/xbin/su", "/system/bin/failsafe/su", "/data/local/su" };
            return paths.Any(path => new File(path).Exists());
        }

        private static bool CheckRootMethod4()
        {
            try
            {
                // Any output line from which means su was found on its search path; no output or a
                // failed exec gives false.
                return new BufferedReader(new InputStreamReader(Runtime.GetRuntime().Exec(new [] { "/system/xbin/which", "su"}).InputStream)).ReadLine() != null;
            }
            catch (Java.Lang.Exception)
            {
                return false;
            }
        }
    }
}
