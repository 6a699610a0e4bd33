/*
 * Argument guards that return the input unchanged when it passes, and otherwise log an
 * ArgumentOutOfRangeException through SafeInformer before throwing it.
 */
namespace Welvitor.PdfCommon.Net.Interfaces
{
	using System;
	using System.Globalization;

	using Welvitor.PdfCommon.Net.Api;


	internal static class Validator
	{
		/// <summary>
		/// Enum.IsDefined checks the exact value, so any integer cast to T that matches no declared
		/// member throws.
		/// </summary>
		public static T CheckEnumValue<T>(T enumValue, ModuleIdentification identification)
		{
			if (!Enum.IsDefined(typeof(T), enumValue))
			{
				var exception = new ArgumentOutOfRangeException(nameof(enumValue),
					string.Format(CultureInfo.InvariantCulture, "{0} is out of range of the enum {1}", enumValue, typeof(T)));
				SafeInformer.LogException(identification, exception);
				throw exception;
			}
			return enumValue;
		}

		/// <summary>
		/// Inclusive bound: input 5 with standard 5 returns 5, while input 4 throws.
		/// </summary>
		public static uint CheckGreaterOrEquals(uint input, uint standard, ModuleIdentification identification)
		{
			if (input < standard)
			{
				var exception = new ArgumentOutOfRangeException(nameof(input),
					string.Format(CultureInfo.InvariantCulture, "{0} must be greater or equal to {1}", input, standard));
				SafeInformer.LogException(identification, exception);
				throw exception;
			}
			return input;
		}
	}
}
