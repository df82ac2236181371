/// <summary>
/// Counts down from a number parsed from text (zero when it is not a whole number):
/// DecrementCounter returns false while the count is positive, then true on every later call.
/// </summary>
internal class SkipCounter
{
    private int remaining;
    public SkipCounter(string skipText)
    {
        int.TryParse(skipText, out this.remaining);
    }
    public bool DecrementCounter()
    {
        if (this.remaining > 0) {
            this.remaining--;
            return false;
        }
        return true;
    }
}
