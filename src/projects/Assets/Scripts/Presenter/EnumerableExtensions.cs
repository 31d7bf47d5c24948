namespace EnumerableExtensions
{
}
