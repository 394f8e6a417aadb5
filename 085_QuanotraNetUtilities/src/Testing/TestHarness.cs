#nullable enable

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace Quanotra.Net.Utilities.Testing;

public static class TestHarness
{
    public static string GetAssetsPath(string? path = null)
    {
        var callingAssembly = Assembly.GetCallingAssembly();

        return GetAssetsPath(path, callingAssembly);
    }

    public static string GetAssetsPath(string? path, Assembly assembly)
    {
        if (assembly is null)
        {
            throw new ArgumentNullException(nameof(assembly));
        }

        // The assembly location is converted through a Uri to get a local file path, then remapped
        // for Live Unit Testing shadow copies.
        var assemblyPath = PatchPathWhenLiveUnitTesting(new Uri(assembly.Location).LocalPath);

        // We're going to do a best effort here in order to detect the project directory.
        // Starting from the directory where the assembly is located, we'll probe up until
        // we find a directory containing a project file, which is the one we are looking
        // for. When we find a directory containing a solution file instead, we check
        // whether a subdirectory named after the assembly exists. If this is the case,
        // this is the directory we are looking for; and otherwise, we give up.
        //
        // This works in this case:
        //
        //     - MySolution/UnitTests/bin/x64/Debug
        //
        // where we want to initialize the data provider with all the files in
        //
        //     - MySolution/UnitTests/Data

        var directory = Path.GetDirectoryName(assemblyPath);
        var assemblyName = Path.GetFileNameWithoutExtension(assemblyPath);

        if (assemblyName is null)
        {
            throw new InvalidOperationException();
        }

        while (!string.IsNullOrEmpty(directory))
        {
            if (ContainsProjectFile(directory))
            {
                if (string.IsNullOrEmpty(path))
                {
                    return directory;
                }
                
                return Path.Combine(directory, path);
            }

            if (ContainsSolutionFile(directory))
            {
                // Next to a solution file, only a subdirectory named exactly after the assembly is
                // accepted; otherwise the search stops.
                var probePath = Path.Combine(directory, assemblyName);

                if (!Directory.Exists(probePath))
                {
                    break;
                }

                if (string.IsNullOrEmpty(path))
                {
                    return probePath;
                }

                return Path.Combine(probePath, path);
            }

            directory = Path.GetDirectoryName(directory);
        }

        throw new DirectoryNotFoundException();
    }

    public static IRootPathProvider GetDataRootPathProvider()
    {
        return new RootPathProvider(GetAssetsPath("Data"));
    }

    public static IDeploymentPathProvider GetDeploymentPathProvider(string? relativePath = null)
    {
        var callingAssembly = Assembly.GetCallingAssembly();
        // The calling assembly is captured here, because passing through GetAssetsPath(string?)
        // would make this library the caller.
        var fullPath = Path.GetFullPath(GetAssetsPath(relativePath, callingAssembly));
        return new DeploymentPathProvider(fullPath);
    }

    public static bool ContainsSolutionFile(string probePath)
    {
        return Directory.GetFiles(probePath, "*.sln").Any();
    }

    public static bool ContainsProjectFile(string probePath)
    {
        return File.Exists(Path.Combine(probePath, ".project-root")) || Directory.GetFiles(probePath, "*.csproj").Any();
    }

    public static IHttpClientFactory GetHttpClientFactory()
    {
        return factory.Value;
    }

    private sealed class Factory : IHttpClientFactory
    {
        public HttpClient CreateClient(string name)
        {
            return HttpClientFactory.Create(
                new HttpClientHandler()
                {
                    ServerCertificateCustomValidationCallback = ApiProvider.ValidateRemoteCertificate2,
                });
        }
    }

    private static string PatchPathWhenLiveUnitTesting(string assemblyPath)
    {
        // When using Live Unit Testing in Visual Studio, we need to patch the path
        // to the executing assembly to the corresponding file in the unit tests
        // project:
        // ..\Market\.vs\Market\t\x64\A\net48\Quanotra.Common.UnitTests.dll
        // -->
        // ..\net48\Quanotra.Common.UnitTests.dll

        var indexOfVs      = assemblyPath.IndexOf(@"\.vs\", StringComparison.Ordinal);
        // If "\.vs\" is missing, indexOfVs is -1, so the search starts at 0 and the indexOfVs > 0
        // guard rejects the path.
        var indexOfAt      = assemblyPath.IndexOf(@"\t\", indexOfVs + 1, StringComparison.Ordinal);

        if (indexOfVs > 0 && indexOfAt > indexOfVs)
        {
            var solutionPath    = assemblyPath[..indexOfVs];
            // Skips the 3 characters of "\t\" to keep the path relative to the shadow-copy root.
            var targetPath      = assemblyPath[(indexOfAt + 3)..];
            var dirPath         = Path.GetDirectoryName(targetPath);
            var nameOfPath      = Path.GetFileName(targetPath);
            var pathParts       = ExtractAllPathParts(dirPath);
            var pathDeploy      = string.Join('\\', pathParts);

            // Returns the first directory under the solution whose path ends with the rebuilt
            // deployment path; directory order decides ties.
            var directories = Directory
                .GetDirectories(solutionPath, "*", SearchOption.AllDirectories)
                .Where(dir => dir.EndsWith(pathDeploy, StringComparison.Ordinal))
                .Select(dir => System.IO.Path.Combine(dir, nameOfPath))
                .FirstOrDefault();

            if (directories is not null)
            {
                return directories;
            }
        }

        return assemblyPath;
    }

    /// <summary>
    /// Inserts "bin" after the first segment, so "x64\A\net48" becomes "x64\bin\A\net48".
    /// </summary>
    private static IEnumerable<string> ExtractAllPathParts(string path)
    {
        var isFirst = true;

        foreach (var part in path.Split('\\'))
        {
            yield return part;

            if (isFirst)
            {
                yield return "bin";
                isFirst = false;
            }
        }
    }

    private static Lazy<Factory> factory = new Lazy<Factory>(
        System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

    private sealed record RootPathProvider(string RootPath) : IRootPathProvider;
}
