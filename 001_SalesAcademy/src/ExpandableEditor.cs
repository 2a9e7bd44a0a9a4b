/*
 * An Editor that asks for a new layout measurement after every text change, so its size can follow
 * its content.
 */
using Xamarin.Forms;

namespace SalesAcademy
{
	public class ExpandableEditor : Editor
	{
		public ExpandableEditor()
		{
			this.TextChanged += OnTextChanged;
		}

		~ExpandableEditor()
		{
			this.TextChanged -= OnTextChanged;
		}

		void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			this.InvalidateMeasure();
		}
	}
}
