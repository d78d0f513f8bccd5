/*
 * Holds a geographic position as a longitude and latitude pair of doubles.
 */
namespace FyberPlugin
{
	public class Location
	{
		public double Long { get; set; }
		public double Lat { get; set; }
	}
}
