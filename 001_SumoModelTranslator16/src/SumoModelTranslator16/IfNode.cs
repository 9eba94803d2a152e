namespace SumoModelTranslator16
{
	/// <summary>
	/// Pairs an if/else entry with the code block it guards.
	/// </summary>
	internal class IfNode
	{
		/// <summary>
		/// Gets or sets the entry.
		/// </summary>
		/// <value>
		/// The entry.
		/// </value>
		public IfBlockEntry Entry { get; set; }

		/// <summary>
		/// Gets or sets the code block.
		/// </summary>
		/// <value>
		/// The code block.
		/// </value>
		public ModelCodeBlock CodeBlock { get; set; }
	}
}
