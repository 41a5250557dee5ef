/*
 * Picks the DataTemplate for a tile. A KachelViewModel's Art is matched to one of the template
 * properties. Anything else gets Standard, both an item that is not a KachelViewModel and an Art
 * with no case below.
 */
using System.Windows;
using System.Windows.Controls;
using FlightHelper.App.ViewModels;
using FlightHelper.Core.Ansichten;

namespace FlightHelper.App.Controls;

/// <summary>Wählt die Oberfläche einer Kachel nach ihrer Art.</summary>
public sealed class Kachelinhaltswahl : DataTemplateSelector
{
	public DataTemplate Standard { get; set; } = null!;

	public DataTemplate Anflug { get; set; } = null!;

	public DataTemplate Windrose { get; set; } = null!;

	public DataTemplate Triebwerk { get; set; } = null!;

	public DataTemplate Kraftstoff { get; set; } = null!;

	public DataTemplate Schalterfeld { get; set; } = null!;

	public DataTemplate Klappen { get; set; } = null!;

	public DataTemplate Funk { get; set; } = null!;

	public DataTemplate Hoehenmesser { get; set; } = null!;

	public DataTemplate System { get; set; } = null!;

	public DataTemplate Grundwerte { get; set; } = null!;

	public DataTemplate Speeds { get; set; } = null!;

	public override DataTemplate SelectTemplate(object item, DependencyObject container)
	{
		if (item is not KachelViewModel kachel)
			return Standard;
		// Some kinds use a template under a different name: Anflugkarte uses Anflug, Com1 uses
		// Funk, Autopilot uses System and Musterspeeds uses Speeds.
		return kachel.Art switch
		{
			Kachelart.Anflugkarte => Anflug,
			Kachelart.Windrose => Windrose,
			Kachelart.Triebwerk => Triebwerk,
			Kachelart.Kraftstoff => Kraftstoff,
			Kachelart.Schalterfeld => Schalterfeld,
			Kachelart.Klappen => Klappen,
			Kachelart.Com1 => Funk,
			Kachelart.Hoehenmesser => Hoehenmesser,
			Kachelart.Autopilot => System,
			Kachelart.Musterspeeds => Speeds,
			Kachelart.Grundwerte => Grundwerte,
			_ => Standard,
		};
	}
}
