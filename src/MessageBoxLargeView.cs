/// <summary>
/// Behaves exactly as MessageBoxView and adds no members.
/// </summary>
public class MessageBoxLargeView : MessageBoxView
{
}
