// One match-making server: the master server and the NAT facilitator it uses.
// System servers come with a screen name; personal ones have none (null).
public sealed class scriptMatchMakingServer
{
	public string	m_screenName;
	public string	m_mmsIP;
	public int		m_mmsPort;
	public string	m_natFacilitatorIP;
	public int		m_natFacilitatorPort;
}
