using System.Text.Json.Serialization;

namespace FlightHelper.Core.Model;

/// <summary>Art des Landesystems.</summary>
public enum Landesystemart
{
	/// <summary>Keins eingebaut.</summary>
	Keins,

	/// <summary>CAT1.</summary>
	Cat1,

	/// <summary>CAT2.</summary>
	Cat2,

	/// <summary>CAT3.</summary>
	Cat3,

	/// <summary>Nur Landekurs, ohne Gleitweg.</summary>
	NurLandekurs,

	/// <summary>IGS.</summary>
	Igs,

	/// <summary>LDA ohne Gleitweg.</summary>
	LdaOhneGleitweg,

	/// <summary>LDA mit Gleitweg.</summary>
	LdaMitGleitweg,

	/// <summary>SDF ohne Gleitweg.</summary>
	SdfOhneGleitweg,

	/// <summary>SDF mit Gleitweg.</summary>
	SdfMitGleitweg,
}
