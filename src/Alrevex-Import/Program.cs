/*
 * Starts the import program: ProgrammaStart.Draai gets the arguments and a factory that builds the
 * Avalonia app for a given session.
 */
using Avalonia;
using Alrevex.Import.Wizard.Views;
using System;

namespace Alrevex.Import;

internal static class Program {

    [STAThread]
    public static void Main(string[] args) {
        ProgrammaStart.Draai(BuildAvaloniaApp, args);
    }

    /// <summary>
    /// The App is built around the session it is handed, picks the platform backend automatically
    /// and logs to Trace.
    /// </summary>
    private static AppBuilder BuildAvaloniaApp(ProgrammaSessie sessie) 
        => AppBuilder
            .Configure(() => new App(sessie))
            .UsePlatformDetect()
            .LogToTrace();
}
