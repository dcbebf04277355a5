/*
 * Transforms XML file args[0] with stylesheet args[1] into file args[2]; any other argument count
 * returns 100.
 */
using System.Xml.Xsl;

namespace XslTransformer
{
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length != 3)
				return 100;
			var transform = new XslCompiledTransform();
			transform.Load(args[1]);
			transform.Transform(args[0], args[2]);
			return 0;
		}
	}
}
