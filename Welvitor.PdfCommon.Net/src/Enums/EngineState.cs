namespace Welvitor.PdfCommon.Net.Enums
{
	using System.Diagnostics.CodeAnalysis;


	/// <summary>
	/// State of internal converter engine.
	/// </summary>
	public enum EngineState
	{
		/// <summary>
		/// Preprocessing operation ended successfully.
		/// </summary>
		Success = 0,

		/// <summary>
		/// Preprocessing operation ended unsuccessfully. Perhaps unknown error happened.
		/// </summary>
		Fail = -1,

		/// <summary>
		/// Module was loaded already.
		/// </summary>
		AlreadyLoaded = -2,

		/// <summary>
		/// One of the passed arguments was bad. Wrong handle most likely.
		/// </summary>
		BadData = -3,

		/// <summary>
		/// Error during input/output operation occurs.
		/// </summary>
		IOError = -4,

		/// <summary>
		/// Wrong password.
		/// </summary>
		WrongPassword = -5,

		/// <summary>
		/// No user, no ownder.
		/// </summary>
		NoUserNoOwner = -6,

		/// <summary>
		/// No user, but owner avaliable.
		/// </summary>
		NoUserOwner = -7,

		/// <summary>
		/// User password available, but no owner.
		/// </summary>
		UserNoOwner = -8,

		/// <summary>
		/// User password available, and owner too.
		/// </summary>
		UserOwner = -9,

		/// <summary>
		/// Invalid license or license error occurred.
		/// </summary>
		InvalidLicense = -10,

		/// <summary>
		/// Given action cannot be performed because of restrictions.
		/// </summary>
		UnavailableAction = -11,
		
		/// <summary>
		/// Input document has security handles preventing one from reading, modification,
		/// or conversion with the preprocess module.
		/// </summary>
		FileHasCopyProtection = 5
	}
}
