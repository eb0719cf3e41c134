/*
 * Constructs the reader, loading TAC data, then writes the output file.
 */
namespace Zalvetor.PhoneFilter.TacConverter
{
	class Program
	{
		static void Main(string[] args)
		{
			var reader = new TacReader();
			reader.Write(@"tacs.proccesed.d");
		}
	}
}
