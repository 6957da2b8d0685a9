/*
 * Compiles the game's source tree in memory with Roslyn and prints only its errors, one per line
 * as path(line,column): error ID: message, with 1-based positions. It skips obj and bin files and
 * any file that Game.csproj removes with a trailing repeats comment. It references the
 * greatest-named reference pack folder plus the DLLs beside the tool, leaving out Roslyn and diag.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

// A relative argument resolves against the tool's own directory, not the working directory; with
// no argument, the absolute current directory is used as it stands.
var root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, args.Length > 0 ? args[0] : Directory.GetCurrentDirectory()));
var src = Directory.Exists(Path.Combine(root, "src")) ? Path.Combine(root, "src") : root;
var repeats = System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(Path.Combine(src, "Game.csproj")), "<Compile Remove=\"([^\"]+)\" /> <!-- repeats").Select(m => Path.Combine(src, m.Groups[1].Value)).ToHashSet();
var trees = Directory.EnumerateFiles(src, "*.cs", SearchOption.AllDirectories)
    .Where(f => !f.Contains("/obj/") && !f.Contains("/bin/") && !repeats.Contains(f))
    .Select(f => CSharpSyntaxTree.ParseText(File.ReadAllText(f), new CSharpParseOptions(LanguageVersion.Latest), Path.GetRelativePath(src, f)));
var refDir = Directory.GetDirectories(Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location)!, "../../../packs/Microsoft.NETCore.App.Ref")).Max()!;
var refs = Directory.EnumerateFiles(Path.Combine(refDir, "ref/net10.0"), "*.dll")
    .Concat(Directory.EnumerateFiles(AppContext.BaseDirectory, "*.dll").Where(f => !Path.GetFileName(f).StartsWith("Microsoft.CodeAnalysis") && !Path.GetFileName(f).StartsWith("diag")))
    .Select(f => MetadataReference.CreateFromFile(f));
var comp = CSharpCompilation.Create("Game", trees, refs, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, allowUnsafe: true));
foreach (var d in comp.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error))
{
    var span = d.Location.GetLineSpan();
    Console.WriteLine($"{span.Path}({span.StartLinePosition.Line + 1},{span.StartLinePosition.Character + 1}): error {d.Id}: {d.GetMessage()}");
}
