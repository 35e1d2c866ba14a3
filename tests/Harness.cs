// Runs the game as the host does: one device in this process, other devices as host processes,
// all against one Photon stand-in server and a data folder of the test's own.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
    static readonly PhotonServer server = new PhotonServer();
    public static readonly string Server = "127.0.0.1:" + server.Start(0);
    static string data;
    static readonly List<Process> devices = new List<Process>();

    /// <summary>
    /// Starts this process's device on a new, empty data folder (or the last one, to restart).
    /// </summary>
    public static void Start(string device, bool restart = false)
    {
        if (!restart)
            foreach (Process process in devices.Where(p => !p.HasExited))
                process.Kill();
        PhotonNetwork.Disconnect();
        for (int i = 0; i < 100 && PhotonNetwork.connected; i++)
            Program.Play("wait 0.05");
        if (!restart)
        {
            data = Path.Combine(Path.GetTempPath(), "ttt-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TTT_DATA", data);
        }
        Engine.QuitRequested = false;
        Program.Start(device, Server);
    }

    /// <summary>
    /// A signed-in device on its main menu.
    /// </summary>
    public static void SignUp(string device, string name)
    {
        Start(device);
        Play(SignUpCommands(name));
    }

    static string[] SignUpCommands(string name)
    {
        return new[] { "wait 1", "type UIController.inputFieldName " + name, "press UIController.EnterName", "wait 2" };
    }

    /// <summary>
    /// Runs commands as the host reads them and gives back what the game printed meanwhile.
    /// </summary>
    public static string Play(params string[] commands)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Program.Play(commands);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>
    /// Plays until the screen shows the text, for at most the given seconds; gives the last screen.
    /// </summary>
    public static string Until(string text, float seconds = 15)
    {
        string screen = "";
        for (float waited = 0; waited < seconds && !screen.Contains(text); waited += 0.25f)
            screen = Play("wait 0.25", "show");
        return screen;
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// Another device as a host process that signs up under the name, then reads the commands;
    /// more can be sent later.
    /// </summary>
    public static Process Device(string device, string name, params string[] commands)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", typeof(Program).Assembly.Location + " --device " + device + " --server " + Server)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        start.Environment["TTT_DATA"] = data;
        Process process = Process.Start(start);
        devices.Add(process);
        Send(process, SignUpCommands(name));
        Send(process, commands);
        return process;
    }

    public static void Send(Process device, params string[] commands)
    {
        foreach (string command in commands)
            device.StandardInput.WriteLine(command);
        device.StandardInput.Flush();
    }

    public static string Output(Process process)
    {
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }
}
