// Stand-in for the water supply department's web service: its data (seeded from seed.json) held in memory.
using System.Collections.Generic;

namespace WaterBillingService
{
    /// <summary>The department's records, loaded from seed.json and then kept in memory.</summary>
    public sealed class Store
    {
        public List<Division> Divisions = new();
        public List<Entry> Districts = new(), Relations = new();
        public List<Period> Periods = new();
        public List<Consumer> Consumers = new();
        public List<Application> Applications = new();
        public List<Leakage> Leakages = new();
        public List<(string Mobile, string Account)> Links = new();
        public Dictionary<string, Transaction> Transactions = new();
        public List<Feedback> Feedback = new();
    }

    public class Entry { public string Id, Name; }

    public sealed class Division : Entry { public List<Entry> SubDivisions = new(); }

    public sealed class Period { public string Id, Name, Due; }

    public sealed class Consumer
    {
        public string Account, Name, Address, Mobile, SubDivision;
        public List<Bill> Bills = new();
        public List<Payment> Advances = new();
    }

    public sealed class Bill
    {
        public string Period;
        public decimal Amount;
        public Payment Paid;
        public List<Complaint> Complaints = new();
    }

    public sealed class Payment
    {
        public string Id, Date, Mode = "Online-Web-Portal", Receipt, Bank;
        public decimal Amount;
    }

    public sealed class Complaint { public string No, Text, Date, Response; }

    public sealed class Application
    {
        public string Id, Mobile, Submitted, Status;
        public Dictionary<string, string> Fields = new();
        public List<string> Documents = new();
    }

    public sealed class Leakage
    {
        public string Id, Mobile, Name, Address, Location, Description, Photo, Latitude, Longitude, Division, SubDivision, Date, Remarks;
    }

    public sealed class Transaction
    {
        public string Id, Issued, Kind, Account, Period, IpAddress, Status;
        public decimal Amount;
    }

    public sealed class Feedback { public string Mobile, Rating, Text, Date; }
}
