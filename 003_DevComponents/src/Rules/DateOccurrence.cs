/// <summary>
/// The periods a date-occurring rule can test a date against.
/// </summary>
internal enum DateOccurrence
{
    Today,
    Yesterday,
    Tomorrow,
    Last7Days,
    ThisWeek,
    LastWeek,
    NextWeek,
    ThisMonth,
    LastMonth,
    NextMonth,
}
