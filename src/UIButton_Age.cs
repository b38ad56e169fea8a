/// <summary>
/// UIButton subclass that only adds a public integer age.
/// </summary>
public class UIButton_Age : UIButton
{
    public int age;
}
