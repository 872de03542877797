using Avalonia;
using Alrevex.Import.Wizard.Views;
using System;

namespace Alrevex.Import;

internal static class Program {

    [STAThread]
    public static void Main(string[] args) {
        Func<ProgrammaSessie,AppBuilder> b = BuildAvaloniaApp;
        ProgrammaStart.Draai(b,args);
    }

    private static AppBuilder BuildAvaloniaApp(ProgrammaSessie sessie) 
        => AppBuilder
            .Configure(() => new App(sessie))
            .UsePlatformDetect()
            .LogToTrace();




}
