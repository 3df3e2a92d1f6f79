// Stand-in for the tracker's plugin SDK: only the members that the plugins call.
using System.Runtime.InteropServices;

namespace Finkit.ManicTime.Common.Win32.COM
{
    public static class ReflectionDynamicWrapperExtension
    {
        public static dynamic AsDynamicWrapper(this object value) => value;

        // There is no COM on these machines, so this throws here, as it does on Windows when the
        // application isn't running.
        public static object GetActiveObject(string progId) => Marshal.GetActiveObject(progId);
    }
}
