/// <summary>
/// Screen button event: the screen raises it with itself as sender.
/// </summary>
public delegate void ButtonHandler(object _sender);

public class Delegates
{
	public delegate void FunctionCallBackBenchmark(bool _b);
}
