//Class used to hold the book code and level information
public class BookDetails
{
	public string bookCode = string.Empty;
	public int bookLevel = 0;
}
