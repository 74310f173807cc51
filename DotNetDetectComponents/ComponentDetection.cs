/*
 * Tests whether the strong-named Microsoft.DirectX assembly, version 1.0.1901.0, can be loaded by
 * asking Assembly.Load for its full display name, and reports the outcome as a bool.
 */
using System.Reflection;

namespace DotNetDetectComponents
{
    public class ComponentDetection
    {
        public ComponentDetection() { }

        public static bool CheckForManagedDX9SummerUpdate()
        {
            try
            {   
                System.Reflection.Assembly assembly = 
                    System.Reflection.Assembly.Load(
                    "Microsoft.DirectX, " + 
                    "Version=1.0.1901.0, " + 
                    "Culture=neutral, " + 
                    "PublicKeyToken=31bf3856ad364e35, " + 
                    "Custom=null");

                if (null == assembly)
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                // Any exception thrown while loading is reported as false rather than propagated.
                return false;
            }
            return true;
        }
    }
}
