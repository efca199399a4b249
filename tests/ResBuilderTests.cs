/*
 * Tests a command-line tool that turns XML string lists into .resource files by starting it as a
 * separate dotnet process, then checking what it prints and the files it writes. Xml writes inputs
 * into the test's directory, Run starts the tool, and Read loads the output with ResourceReader
 * for comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Resources;
using Xunit;

public class ResBuilderTests : IDisposable
{
    static readonly string Tool = Path.Combine(AppContext.BaseDirectory, "ResBuilder.dll");
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets its own temp folder, removed
    /// recursively by Dispose.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(dir, true);

    // Runs the tool as a user does, "dotnet ResBuilder.dll ...", and returns what it prints.
    static string Run(string tool, string workDir, params string[] args)
    {
        var psi = new ProcessStartInfo("dotnet") { WorkingDirectory = workDir, RedirectStandardOutput = true };
        psi.ArgumentList.Add(tool);
        foreach (string a in args) psi.ArgumentList.Add(a);
        using var p = Process.Start(psi)!;
        // Output is read to the end before waiting so a full pipe cannot stall the child; only
        // standard output is captured.
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output;
    }

    static Dictionary<string, string> Read(string resFile)
    {
        var entries = new Dictionary<string, string>();
        using var reader = new ResourceReader(resFile);
        // Add throws on a repeated key, and the cast assumes every value is a string.
        foreach (DictionaryEntry e in reader) entries.Add((string)e.Key, (string)e.Value!);
        return entries;
    }

    string Xml(string name, string content)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllText(path, content);
        return path;
    }

    [Fact]
    public void NoArgumentsPrintsUsage()
    {
        string output = Run(Tool, dir);
        Assert.Contains("[-all]", output);
        Assert.Contains("[file.xml] [output.resource]", output);
    }

    [Fact]
    public void ConvertsOneFile()
    {
        string xml = Xml("strings.xml", "<resources><string name=\"Hello\">Hello, world</string><!-- farewell --><string name=\"Bye\">Goodbye</string></resources>");
        string res = Path.Combine(dir, "strings.resource");
        Run(Tool, dir, xml, res);
        Assert.Equal(new Dictionary<string, string> { ["Hello"] = "Hello, world", ["Bye"] = "Goodbye" }, Read(res));
    }

    [Fact]
    public void AllConvertsEveryXmlInTheToolsFolderGoingOnAfterAnError()
    {
        // With -all the tool reads XML from its own folder, so it is copied beside the inputs, and
        // it runs from another working directory.
        foreach (string f in new[] { "ResBuilder.dll", "ResBuilder.runtimeconfig.json" })
            File.Copy(Path.Combine(AppContext.BaseDirectory, f), Path.Combine(dir, f));
        Xml("a.xml", "<resources><string name=\"A\">one</string></resources>");
        Xml("b.xml", "<resources><string name=\"B\">two</string></resources>");
        Xml("c.xml", "<resources><string>no name</string></resources>");
        string output = Run(Path.Combine(dir, "ResBuilder.dll"), Path.GetTempPath(), "-all");
        // c.xml has no name attribute; its failure is printed after its "input -> output" line,
        // yet a and b still convert.
        Assert.Contains("c.xml -> c.resource\nXml load error.", output);
        Assert.Equal("one", Read(Path.Combine(dir, "a.resource"))["A"]);
        Assert.Equal("two", Read(Path.Combine(dir, "b.resource"))["B"]);
    }

    [Fact]
    public void ErrorsAreReported()
    {
        string res = Path.Combine(dir, "bad.resource");
        Assert.Contains("Xml load error.", Run(Tool, dir, Xml("bad.xml", "<resources><string name=\"A\">"), res));
        // A failed load leaves no output file behind.
        Assert.False(File.Exists(res));

        string good = Xml("good.xml", "<resources><string name=\"A\">one</string></resources>");
        // On Linux, writes to /dev/full fail with no space left.
        Assert.Contains("Error writing the resource file.", Run(Tool, dir, good, "/dev/full"));
    }
}
