// Stand-in for InternetReachabilityVerifier: reports the machine's network state (the host may set it).
using System.Net.NetworkInformation;

public class InternetReachabilityVerifier
{
    public enum Status { Offline, PendingVerification, Error, Mismatch, NetVerified }
    static InternetReachabilityVerifier instance;
    public static InternetReachabilityVerifier Instance { get { return instance ?? (instance = new InternetReachabilityVerifier()); } }
    public Status status = NetworkInterface.GetIsNetworkAvailable() ? Status.NetVerified : Status.Offline;
}
