/// <summary>
/// An Instantiator subclass that adds no members of its own.
/// </summary>
public class UIInstantiator : Instantiator
{
}
