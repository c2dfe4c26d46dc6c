using System.Runtime.CompilerServices;

// The data jobs' tests call the internal runway-for-wind choice (Airport.MatchRunwaysForCurrentWind).
[assembly: InternalsVisibleTo("WelmeDor.Tests")]
