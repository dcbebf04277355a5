/*
 * Runs the XslTransformer program in-process by invoking its entry point with input, stylesheet
 * and output paths, then checks the returned exit code and the output file. Each test works in its
 * own temp directory.
 */
using System.IO;
using System.Reflection;
using Xunit;

public class TransformTests
{
    private static int Run(params string[] args)
    {
        var main = Assembly.Load(new AssemblyName("XslTransformer")).EntryPoint;
        return (int)main.Invoke(null, new object[] { args });
    }

    [Fact]
    public void TransformsInputWithStylesheetIntoOutput()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var input = Path.Combine(dir, "in.xml");
        var xsl = Path.Combine(dir, "style.xsl");
        var output = Path.Combine(dir, "out.txt");
        File.WriteAllText(input, "<items><item>a</item><item>b</item></items>");
        // The text stylesheet wraps each item's value in brackets, so the two items give [a][b].
        File.WriteAllText(xsl,
            "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">" +
            "<xsl:output method=\"text\"/>" +
            "<xsl:template match=\"/\"><xsl:for-each select=\"items/item\">[<xsl:value-of select=\".\"/>]</xsl:for-each></xsl:template>" +
            "</xsl:stylesheet>");

        Assert.Equal(0, Run(input, xsl, output));
        Assert.Equal("[a][b]", File.ReadAllText(output));
    }

    [Fact]
    public void WrongArgumentCountExits100AndWritesNothing()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var output = Path.Combine(dir, "out.txt");

        // Two arguments instead of three must return 100 before anything is written.
        Assert.Equal(100, Run(Path.Combine(dir, "in.xml"), output));
        Assert.Empty(Directory.GetFiles(dir));
    }
}
