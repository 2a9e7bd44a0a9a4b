/*
 * A bare ContentPage subclass whose constructor adds nothing.
 */
using Xamarin.Forms;

namespace SalesAcademy
{
	public class QuestionContentPage : ContentPage
	{
		public QuestionContentPage()
		{
		}
	}
}
