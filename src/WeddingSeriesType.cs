// The value is the child index in each stage group.
public enum WeddingSeriesType
{
}
