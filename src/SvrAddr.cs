/// <summary>
/// Integer-backed address codes 1000 to 1005, plus All at 2000; zero matches none.
/// </summary>
public enum SvrAddr:int
{
    Normal=1000,
    Chat=1001,
    Login=1002,
    Mail=1003,
    
    Trade=1004,
    Nation=1005,
    All=2000,
}
