/*
 * A Category command whose Execute does nothing and returns null.
 */
namespace CalnoDor.DMS.GUI
{
	public class CommandFolder: AbstractCommand
	{
		public CommandFolder()
		{
			CommandType=CommandType.Category;
		}
		public override object Execute()
		{
			return null;
		}

	}

}
