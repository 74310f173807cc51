/*
 * Category codes passed as integers; value 2 has no member here.
 */
namespace RalnoVia.MCEEmulation {
	public enum Category {
		Radio=1,
		Games=3
	}
}
