using System;
using System.Reflection;
using Xamarin.Forms;

[assembly: Dependency(typeof(SalesAcademy.AppVersion))]
namespace SalesAcademy
{
    /// <summary>
    /// Version and build of the app assembly: the version is its major.minor.patch, the build is
    /// the last part of its file version.
    /// </summary>
    public class AppVersion : IVersion
    {
        static Assembly AppAssembly => typeof(AppVersion).GetTypeInfo().Assembly;

        public string Version => AppAssembly.GetName().Version.ToString(3);

        public string Build
        {
            get
            {
                var fileVersion = AppAssembly.GetCustomAttribute<AssemblyFileVersionAttribute>();
                return fileVersion != null ? new System.Version(fileVersion.Version).Revision.ToString() : AppAssembly.GetName().Version.Revision.ToString();
            }
        }
    }
}
