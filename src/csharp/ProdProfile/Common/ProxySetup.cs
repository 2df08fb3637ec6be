namespace Library
{
//	========================================================================
///	ProxySetup - hands out the service managers
//	========================================================================
public class ProxySetup
{
	public ManagerObj GetManager()
		{
		return new ManagerObj();
		}
}   // class ProxySetup

}
