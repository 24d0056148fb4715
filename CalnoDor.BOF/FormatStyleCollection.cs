/*
 * Typed wrapper over HashtableCollection holding FormatStyle objects by string key; the indexer
 * getter casts each stored value back to FormatStyle.
 */
namespace CalnoDor.BOF
{
	/// <summary>
	/// Collection of format styles
	/// </summary>
	public class FormatStyleCollection : HashtableCollection
	{
		#region Methods
		public void Add(string key, FormatStyle value)
		{
			base.Add(key, value);
		}
		#endregion
		#region Properties
		public FormatStyle this[string key]
		{
			get
			{
				return (FormatStyle) base[key];
			}
			set
			{
				base[key] = value;
			}
		}
		#endregion
	}
}
