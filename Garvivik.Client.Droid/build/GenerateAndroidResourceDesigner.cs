// MSBuild task (compiled by RoslynCodeTaskFactory from AndroidResources.targets): compiles the
// Android resources with aapt and writes the Resource class from the ids aapt assigns (R.txt),
// the way Xamarin.Android's build makes Resource.designer.cs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

public class GenerateAndroidResourceDesigner : Task
{
    [Required] public string ResourceDirectory { get; set; }
    [Required] public string ManifestFile { get; set; }
    [Required] public string WorkDirectory { get; set; }
    [Required] public string Aapt { get; set; }
    [Required] public string FrameworkResources { get; set; }
    [Required] public string Namespace { get; set; }
    [Required] public string OutputFile { get; set; }

    // aapt's resource types and the nested class names Xamarin.Android gives them.
    static readonly Dictionary<string, string> ClassNames = new Dictionary<string, string>
    {
        ["anim"] = "Animation", ["animator"] = "Animator", ["array"] = "Array", ["attr"] = "Attribute",
        ["bool"] = "Boolean", ["color"] = "Color", ["dimen"] = "Dimension", ["drawable"] = "Drawable",
        ["font"] = "Font", ["fraction"] = "Fraction", ["id"] = "Id", ["integer"] = "Integer",
        ["interpolator"] = "Interpolator", ["layout"] = "Layout", ["menu"] = "Menu", ["mipmap"] = "Mipmap",
        ["plurals"] = "Plurals", ["raw"] = "Raw", ["string"] = "String", ["style"] = "Style",
        ["styleable"] = "Styleable", ["transition"] = "Transition", ["xml"] = "Xml",
    };

    public override bool Execute()
    {
        // aapt takes only lower-case file names; like Xamarin.Android, copy the resources with
        // lower-cased file names and give the Resource class the names as the files spell them.
        var resDir = Path.Combine(WorkDirectory, "res");
        var genDir = Path.Combine(WorkDirectory, "gen");
        if (Directory.Exists(WorkDirectory)) Directory.Delete(WorkDirectory, true);
        Directory.CreateDirectory(resDir);
        Directory.CreateDirectory(genDir);

        var caseMap = new Dictionary<string, string>(); // "type/lowername" -> original name
        foreach (var file in Directory.GetFiles(ResourceDirectory, "*", SearchOption.AllDirectories))
        {
            var folder = Path.GetFileName(Path.GetDirectoryName(file));
            var fileName = Path.GetFileName(file);
            var target = Path.Combine(resDir, folder, fileName.ToLowerInvariant());
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
            if (folder == "values" || folder.StartsWith("values-", StringComparison.Ordinal)) continue;
            var type = folder.Split('-')[0];
            var name = fileName.Substring(0, fileName.IndexOf('.') < 0 ? fileName.Length : fileName.IndexOf('.'));
            caseMap[type + "/" + name.ToLowerInvariant()] = name;
        }

        var args = $"package -f -m -J \"{genDir}\" -M \"{ManifestFile}\" -S \"{resDir}\" -I \"{FrameworkResources}\" --output-text-symbols \"{genDir}\"";
        var psi = new ProcessStartInfo(Aapt, args)
        {
            RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        Process process;
        try
        {
            process = Process.Start(psi);
        }
        catch (Exception e)
        {
            Log.LogError($"Cannot run {Aapt} ({e.Message}): install Debian's aapt package (apt-get install aapt android-framework-res).");
            return false;
        }
        var stdout = process.StandardOutput.ReadToEndAsync();
        var stderr = process.StandardError.ReadToEnd();
        process.WaitForExit();
        foreach (var line in stderr.Split('\n').Where(x => x.Trim().Length > 0))
        {
            if (process.ExitCode != 0) Log.LogError("aapt: " + line.Trim());
            else Log.LogMessage(MessageImportance.Low, "aapt: " + line.Trim());
        }
        if (process.ExitCode != 0)
        {
            Log.LogError($"aapt failed with exit code {process.ExitCode}: {Aapt} {args}");
            return false;
        }

        var rTxt = Path.Combine(genDir, "R.txt");
        var classes = new SortedDictionary<string, List<string>>(StringComparer.Ordinal);
        foreach (var line in File.ReadAllLines(rTxt))
        {
            // "int type name 0x7f..." or "int[] styleable Name { 0x..., 0x... }"
            var parts = line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 4) continue;
            var kind = parts[1];
            var name = parts[2];
            if (!ClassNames.TryGetValue(kind, out var className))
            {
                Log.LogWarning($"Unknown resource type '{kind}' in {rTxt}");
                continue;
            }
            if (caseMap.TryGetValue(kind + "/" + name, out var original)) name = original;
            if (!classes.TryGetValue(className, out var members)) classes[className] = members = new List<string>();
            if (parts[0] == "int[]")
            {
                var values = parts[3].Trim().TrimStart('{').TrimEnd('}')
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => Convert.ToInt32(x.Trim(), 16).ToString());
                members.Add($"\t\t\tpublic static int[] {name} = new int[] {{ {string.Join(", ", values)} }};");
            }
            else
            {
                var value = parts[3].Trim();
                var number = value.StartsWith("0x", StringComparison.Ordinal) ? Convert.ToInt32(value, 16) : int.Parse(value);
                members.Add($"\t\t\tpublic const int {name} = {number};");
            }
        }

        var code = new StringBuilder();
        code.AppendLine("// <auto-generated>");
        code.AppendLine("// Made from the Android resources by AndroidResources.targets (aapt's R.txt); do not edit.");
        code.AppendLine("// </auto-generated>");
        code.AppendLine("#pragma warning disable 1591");
        code.AppendLine($"namespace {Namespace}");
        code.AppendLine("{");
        code.AppendLine("\t[global::System.CodeDom.Compiler.GeneratedCodeAttribute(\"AndroidResources.targets\", \"1.0.0.0\")]");
        code.AppendLine("\tpublic partial class Resource");
        code.AppendLine("\t{");
        foreach (var pair in classes)
        {
            code.AppendLine($"\t\tpublic partial class {pair.Key}");
            code.AppendLine("\t\t{");
            foreach (var member in pair.Value) code.AppendLine(member);
            code.AppendLine("\t\t}");
        }
        code.AppendLine("\t}");
        code.AppendLine("}");

        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(OutputFile)));
        var text = code.ToString();
        if (!File.Exists(OutputFile) || File.ReadAllText(OutputFile) != text) File.WriteAllText(OutputFile, text);
        else File.SetLastWriteTimeUtc(OutputFile, DateTime.UtcNow);
        return true;
    }
}
