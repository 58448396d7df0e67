public class Lottery<T>
{
	public int Count
	{
		get { throw new System.NotImplementedException(); }
	}

	public void Add(float weight, T item)
	{
		throw new System.NotImplementedException();
	}

	public T PickRandomItem()
	{
		throw new System.NotImplementedException();
	}
}
