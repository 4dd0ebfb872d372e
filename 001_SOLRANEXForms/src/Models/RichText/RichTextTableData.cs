using System.Collections.Generic;

using Xamarin.Forms;

namespace SOLRANEX.Forms.Models.RichText
{
	/// <summary>
	/// Rich text table data.
	/// </summary>
	public class RichTextTableData
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RichTextTableData"/> class.
		/// </summary>
		public RichTextTableData ()
		{
			// A new table has no columns, no rows and an empty cell list.
			Columns = 0;
			THeadRows = 0;
			TBodyRows = 0;
			TFootRows = 0;
			Data = new List<RichTextTableCell> ();
		}

		/// <summary>
		/// Gets or sets the columns.
		/// </summary>
		/// <value>The columns.</value>
		public int Columns { get; set; }

		/// <summary>
		/// Gets the rows.
		/// </summary>
		/// <value>The rows.</value>
		public int Rows 
		{
			// The row count is derived and has no setter. For example, 1 head, 3 body and 1 foot
			// rows give 5.
			get { return THeadRows + TBodyRows + TFootRows; }
		}

		/// <summary>
		/// Gets or sets the t head rows.
		/// </summary>
		/// <value>The Head rows.</value>
		public int THeadRows { get; set; }

		/// <summary>
		/// Gets or sets the Body rows.
		/// </summary>
		/// <value>The Body rows.</value>
		public int TBodyRows { get; set; }

		/// <summary>
		/// Gets or sets the foot rows.
		/// </summary>
		/// <value>The foot rows.</value>
		public int TFootRows { get; set; }

		/// <summary>
		/// Gets or sets the data.
		/// </summary>
		/// <value>The data.</value>
		public List<RichTextTableCell> Data { get; set; }

		/// <summary>
		/// Sets the columns.
		/// </summary>
		/// <param name="columns">Columns.</param>
		public void SetColumns(int columns)
		{
			// Columns only grows, keeping the widest value passed in. Calls with 3, 5 and 2 leave
			// 5.
			if(columns > Columns)
				Columns = columns;
		}
	}

	/// <summary>
	/// Rich text table cell.
	/// </summary>
	public class RichTextTableCell
	{
		/// <summary>
		/// Gets or sets the content.
		/// </summary>
		/// <value>The content.</value>
		public View Content
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the CellPosX.
		/// </summary>
		/// <value>The CellPosX.</value>
		public int PosX
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the CellPosY.
		/// </summary>
		/// <value>The CellPosY.</value>
		public int PosY
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the horizontal span.
		/// </summary>
		/// <value>The horizontal span.</value>
		public int SpanX
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the vertical span.
		/// </summary>
		/// <value>The vertical span.</value>
		public int SpanY
		{
			get;
			set;
		}
	}
}
