/*
 * Exposes a static Handle method that accepts any exception.
 */
using System;
using Xamarin.Forms;

namespace PrivoLia.Helpers
{
	public static class ExceptionHandler
	{
		public static void Handle(Exception ex)
		{
		}
	}
}
