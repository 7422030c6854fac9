/*
 * Marks the single-threaded apartment entry point and passes control straight to
 * Startup.Program.Main.
 */
using QuaviRio;
using System;
using System.Windows.Forms;

internal sealed class Program
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [STAThread]
    private static void Main() {
        Startup.Program.Main();
    }
}
