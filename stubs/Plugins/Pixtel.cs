// Stands in for Pixtel's SMS-unlock SDK wrapper (obfuscated vendor classes): nothing is ever paid, no SMS is sent.
public static class Pxsmsunlock_const
{
    public const string ClauseGame = "ClauseGame";
    public const string ClauseCGV = "ClauseCGV";
    public const string ServiceExplain = "ServiceExplain";
}

public class Pxsmsunlock_params
{
    private string parameter;

    public Pxsmsunlock_params(string gameId, string backOfficeCode, bool useWebView) { }

    public void A(string value) { parameter = value; }
    public string a() { return parameter; }
}

public class Pxsmsunlock_handler
{
    private const int Uninitialized = -2;

    public Pxsmsunlock_handler(Pxsmsunlock_params parameters) { }

    public int B(string productId) { return Uninitialized; }
    public void b() { }
    public int b(string productId) { return 0; }
    public void C() { }
    public void C(string productId) { }
    public void c() { }
    public int c(string productId) { return -1; }
    public int D() { return 0; }
    public int D(string productId) { return -1; }
    public void d(string url) { }
    public void a(string productId) { }
    public string A(string clause, string parameter) { return string.Empty; }
    public string E(string productId) { return string.Empty; }
}
