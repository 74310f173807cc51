/*
 * Runs the DirectX load check once and turns its result into the process exit code.
 */
using System;

namespace DotNetDetectComponents
{
    class MainClass
    {
        [STAThread]
        static int Main(string[] args)
        {
            bool bSuccess = ComponentDetection.CheckForManagedDX9SummerUpdate();
            // Exit code 1 means the assembly loaded; 0 means it did not.
            return bSuccess ? 1 : 0;
        }

    }
}
