// Stand-in for the water supply department's web service: the endpoints, answering from the in-memory store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Row = System.Collections.Generic.Dictionary<string, string>;

namespace WaterBillingService
{
    /// <summary>The endpoints, by the name that ends the request path (any letter case), over one in-memory store.</summary>
    public sealed class Service
    {
        readonly object gate = new();
        readonly Store store;
        readonly Dictionary<string, Func<Form, Answer>> endpoints;
        int lastTransaction, lastComplaint, lastLeakage, lastApplication;

        public Service(Store store)
        {
            this.store = store;
            lastComplaint = store.Consumers.SelectMany(c => c.Bills).Sum(b => b.Complaints.Count);
            lastLeakage = store.Leakages.Select(l => int.Parse(l.Id)).DefaultIfEmpty(1000).Max();
            lastApplication = store.Applications.Select(a => int.Parse(a.Id[(a.Id.LastIndexOf('/') + 1)..])).DefaultIfEmpty(0).Max();
            endpoints = new(StringComparer.OrdinalIgnoreCase)
            {
                ["getiphdivisions"] = Divisions,
                ["getiphsubdivisions"] = SubDivisions,
                ["getdistricts"] = Districts,
                ["getrelationcodes"] = Relations,
                ["checkWhetherOnlineAccountNo"] = CheckAccount,
                ["searchforconsumers"] = Search,
                ["AddanewAccountNo"] = Link,
                ["deleteanOnlineaccountNo"] = Delink,
                ["getdetailsbymobileno"] = DetailsByMobile,
                ["showwaterbillshistory"] = History,
                ["getWaterBillPaymentReceipt"] = Receipt,
                ["generateuniquetransno"] = NewTransaction,
                ["Getconsumerdetails"] = AmountDue,
                ["startpaymentTransaction"] = StartPayment,
                ["saveAdvanceamount"] = SaveAdvance,
                ["savewaterbillcomplaint"] = BillComplaint,
                ["savewaterleakagecomplaint"] = SaveLeakage,
                ["ViewwaterleakageComplaintStatus"] = LeakageStatus,
                ["ViewwaterleakageComplaintimage"] = LeakagePhoto,
                ["savenewConnectionApplicationdetailswithemail"] = Apply,
                ["getoldapplicationdetails"] = ApplicationStatus,
                ["savemobileappfeedback"] = SaveFeedback,
            };
        }

        public bool Knows(string endpoint) => endpoints.ContainsKey(endpoint);

        public Answer Handle(string endpoint, Form form)
        {
            lock (gate) return endpoints[endpoint](form);
        }

        // Offices and codes

        Answer Divisions(Form f) => new("getiphdivisions", store.Divisions.Select(Office));

        Answer SubDivisions(Form f) =>
            new("getiphsubdivisions", (store.Divisions.FirstOrDefault(d => d.Id == f["divid"])?.SubDivisions ?? new()).Select(Office));

        static Row Office(Entry e) => new() { ["officeid"] = e.Id, ["officename"] = e.Name };

        Answer Districts(Form f) => new("getdistricts", store.Districts.Select(d => new Row { ["Dis_code"] = d.Id, ["Dis_name"] = d.Name }));

        Answer Relations(Form f) =>
            new("getrelationcodes", store.Relations.Select(r => new Row { ["RelationId"] = r.Id, ["RelationDescription"] = r.Name }));

        // Accounts and links

        Answer CheckAccount(Form f) => Answer.Message("checkWhetherOnlineAccountNo", Find(f["mOnlineaccountNo"]) != null ? "Exists" : "Not Exists");

        Answer Search(Form f)
        {
            string mobile = f["mobileno"], name = f["nameofconsumer"];
            var found = f["M_N"].ToUpperInvariant() switch
            {
                "O" => new[] { Find(f["onlineaccountno"]) }.Where(c => c != null),
                "M" => store.Consumers.Where(c => IsMobile(mobile) && c.Mobile == mobile),
                "N" => store.Consumers.Where(c => name.Length > 0 && c.SubDivision == f["subdivid"]
                                                  && c.Name.Contains(name, StringComparison.OrdinalIgnoreCase)),
                _ => Enumerable.Empty<Consumer>(),
            };
            return new("searchforconsumers", found.Select(c => Summary(c, false)));
        }

        Answer Link(Form f)
        {
            const string key = "AddanewAccountNo";
            var consumer = Find(f["mOnlineaccountNo"]);
            var mobile = f["mMobileNo"];
            if (consumer == null) return Answer.Message(key, "Account number not found");
            if (!IsMobile(mobile)) return Answer.Message(key, "Invalid mobile number");
            if (!store.Links.Contains((mobile, consumer.Account))) store.Links.Add((mobile, consumer.Account));
            return Answer.Message(key, "Successfully Added");
        }

        Answer Delink(Form f)
        {
            const string key = "deleteanOnlineaccountNo";
            var consumer = Find(f["mOnlineaccountNo"]);
            if (consumer == null || !store.Links.Remove((f["mMobileNo"], consumer.Account)))
                return Answer.Message(key, "This account is not linked with this mobile number");
            return Answer.Message(key, "Deleted Successfully");
        }

        Answer DetailsByMobile(Form f)
        {
            var mobile = f["mMobileNo"];
            var linked = store.Links.Where(l => l.Mobile == mobile).Select(l => Find(l.Account)).OrderBy(c => c.Account);
            return new("getdetailsbymobileno", linked.Select(c => Summary(c, true)));
        }

        /// <summary>An account with its current bill: the row of searchforconsumers, or of getdetailsbymobileno (BillDetails columns).</summary>
        Row Summary(Consumer c, bool linkedList)
        {
            var unpaid = c.Bills.Where(b => b.Paid == null).ToList();
            var current = c.Bills.LastOrDefault();
            string english = "", hindi = "";
            if (unpaid.Count > 0)
            {
                var period = PeriodOf(unpaid[^1]);
                var due = Money(unpaid.Sum(b => b.Amount));
                english = $"Rs. {due} due by {period.Due} for {period.Name}. Pay now";
                hindi = $"₹{due} का बिल ({period.Name}) {period.Due} तक देय है। अभी भुगतान करें";
            }
            var row = new Row { [linkedList ? "accountno" : "onlineaccountno"] = c.Account, ["ConsumerName"] = c.Name, ["address"] = c.Address };
            if (linkedList)
            {
                row["subdivname"] = store.Divisions.SelectMany(d => d.SubDivisions).FirstOrDefault(s => s.Id == c.SubDivision)?.Name ?? "";
                row["Billamount"] = current == null ? "" : Money(current.Amount);
            }
            row["mobileno"] = c.Mobile;
            row["whetherpaymenthistoryavailable"] = YesNo(c.Bills.Count + c.Advances.Count > 0);
            row["billspresentforpayment"] = YesNo(unpaid.Count > 0);
            row["receiptavailable"] = YesNo(current?.Paid != null);
            row["periodofbillid"] = current?.Period ?? "";
            row["WhetherLinkedtomobileapp"] = YesNo(store.Links.Any(l => l.Account == c.Account));
            row[linkedList ? "billduemessage" : "BilldueMessage"] = english;
            row[linkedList ? "BillDueMessageHi" : "BilldueMessageHi"] = hindi;
            return row;
        }

        // Bills, receipts, complaints

        Answer History(Form f)
        {
            const string key = "showwaterbillshistory";
            var sent = f["mOnlineaccountNo"];
            var c = Find(sent);
            if (c == null) return Answer.Message(key, "Account number not found");
            if (c.Bills.Count + c.Advances.Count == 0) return Answer.Message(key, "No bill has been generated for this account yet");
            var advances = c.Advances.AsEnumerable().Reverse()
                .Select(a => HistoryRow(c, sent, $"Paid({a.Mode})", "", $"Paid Advance on {a.Date}", a.Id, a.Amount, "2", null));
            var bills = c.Bills.AsEnumerable().Reverse().Select(b =>
            {
                var period = PeriodOf(b);
                var status = b.Paid == null ? "Not Paid" : $"Paid({b.Paid.Mode})";
                return HistoryRow(c, sent, status, period.Due, period.Name, b.Period, b.Amount, b.Paid == null ? "0" : "1", b.Complaints.LastOrDefault());
            });
            return new(key, advances.Concat(bills));
        }

        static Row HistoryRow(Consumer c, string sent, string status, string due, string period, string id, decimal amount, string code, Complaint k) => new()
        {
            ["AccountNo"] = c.Account, ["onlineaccountno"] = sent, ["statusofbill"] = status, ["duedate"] = due, ["periodofbill"] = period,
            ["billperiodid"] = id, ["billamount"] = Money(amount), ["statuscode"] = code, ["complaintdescription"] = k?.Text ?? "",
            ["complaint_date"] = k?.Date ?? "", ["departmental_response"] = k?.Response ?? "",
        };

        Answer Receipt(Form f)
        {
            const string key = "getWaterBillPaymentReceipt";
            string sent = f["mOnlineaccountNo"], id = f["mbillperiodid"];
            var c = Find(sent);
            if (c == null) return Answer.Message(key, "Account number not found");
            var bill = c.Bills.FirstOrDefault(b => b.Period == id && b.Paid != null);
            var paid = bill?.Paid ?? c.Advances.FirstOrDefault(a => a.Id == id);
            if (paid == null) return Answer.Message(key, "No payment receipt found for this bill period");
            return new(key, new[] { new Row
            {
                ["OnlineAccountNumber"] = sent, ["ConsumerName"] = c.Name, ["ReceiptNumber"] = paid.Receipt,
                ["totalbillamount"] = Money(bill?.Amount ?? paid.Amount), ["BillPeriod"] = bill == null ? "Advance payment" : PeriodOf(bill).Name,
                ["BankTransaction"] = paid.Bank, ["DateofPayment"] = paid.Date, ["Amountpaid"] = Money(bill?.Amount ?? paid.Amount),
            } });
        }

        Answer BillComplaint(Form f)
        {
            const string key = "postwterbillcomplaint";
            var bill = Find(f["OnlineAccountno"])?.Bills.FirstOrDefault(b => b.Period == f["periodofbillid"]);
            var text = f["Complaindesp"];
            if (bill == null) return Answer.Message(key, "No bill found for this account and period");
            if (text.Length == 0) return Answer.Message(key, "Please enter the complaint");
            var no = $"BC{++lastComplaint:00000}";
            bill.Complaints.Add(new Complaint { No = no, Text = text, Date = Now(), Response = "Pending with the department" });
            return Answer.Message(key, $"Your complaint has been registered. Complaint No. {no}");
        }

        // Payments: the app's part ends when the payment page opens, so they stay pending here

        Answer NewTransaction(Form f)
        {
            var id = $"WB{DateTime.Now:yyMMddHHmmss}{++lastTransaction:0000}";
            store.Transactions[id] = new Transaction { Id = id, Issued = Now(), Status = "Issued" };
            return new("generateuniquetransno", new[] { new Row { ["TransationId"] = id } });
        }

        Answer AmountDue(Form f)
        {
            var c = Find(f["mOnlineaccountNo"]);
            var unpaid = c?.Bills.Where(b => b.Paid == null).ToList() ?? new();
            var rows = unpaid.Count == 0 ? new Row[0] : new[] { new Row
            {
                ["onlineaccountno"] = c.Account, ["periodid"] = unpaid[^1].Period, ["totalbillamount"] = Money(unpaid.Sum(b => b.Amount)),
            } };
            return new("Getconsumerdetails", rows);
        }

        Answer StartPayment(Form f)
        {
            const string key = "startpaymentTransaction";
            var c = Find(f["mOnlineaccountNo"]);
            var unpaid = c?.Bills.Where(b => b.Paid == null).ToList() ?? new();
            var error = TransactionError(f["tranNoEchallan"])
                ?? (c == null ? "Account number not found" : null)
                ?? (!unpaid.Any(b => b.Period == f["Billid"]) ? "No unpaid bill for this period" : null)
                ?? (Amount(f["billamount"]) != unpaid.Sum(b => b.Amount) ? "The amount does not match the amount due" : null);
            if (error != null) return Answer.Message(key, error);
            Pending(f["tranNoEchallan"], "Bill", c, f["Billid"], Amount(f["billamount"]), f["ipaddress"]);
            return Answer.Message(key, $"Transaction {f["tranNoEchallan"]} started for Rs. {f["billamount"]}");
        }

        Answer SaveAdvance(Form f)
        {
            const string key = "WCInsertUpdateBillEchallanMobileAppAdvance";
            var c = Find(f["OnlineAccountno"]);
            var amount = Amount(f["Advanceamount"]);
            var error = TransactionError(f["txnNumberEchallan"])
                ?? (c == null ? "Account number not found" : null)
                ?? (amount <= 0 ? "Please enter a valid amount" : null);
            if (error != null) return Answer.Message(key, error);
            Pending(f["txnNumberEchallan"], "Advance", c, "", amount, f["ipaddress"]);
            return Answer.Message(key, $"Advance payment {f["txnNumberEchallan"]} of Rs. {Money(amount)} started");
        }

        string TransactionError(string id) =>
            !store.Transactions.TryGetValue(id, out var t) ? "Invalid transaction number" : t.Status != "Issued" ? "Transaction number already used" : null;

        void Pending(string id, string kind, Consumer c, string period, decimal amount, string ip)
        {
            var t = store.Transactions[id];
            (t.Kind, t.Account, t.Period, t.Amount, t.IpAddress, t.Status) = (kind, c.Account, period, amount, ip, "Pending");
        }

        // Leakage complaints

        Answer SaveLeakage(Form f)
        {
            const string key = "savewaterleakagecomplaint";
            var photo = f.Raw("leakage_photo");
            var error = (!IsMobile(f["mobileno"]) ? "Invalid mobile number" : null)
                ?? (f["name"].Length == 0 || f["address"].Length == 0 || f["leakage_location_desc"].Length == 0 ? "Please fill in the name, address and location" : null)
                ?? (!IsBase64(photo) ? "Please attach a photo of the leakage" : null)
                ?? (!IsCoordinate(f["latitude"]) || !IsCoordinate(f["longitude"]) ? "The location (latitude, longitude) is missing" : null)
                ?? (SubDivision(f["divisionid"], f["subdivisionid"]) == null ? "Please select the division and sub-division" : null);
            if (error != null) return Answer.Message(key, error);
            var id = (++lastLeakage).ToString();
            store.Leakages.Add(new Leakage
            {
                Id = id, Mobile = f["mobileno"], Name = f["name"], Address = f["address"], Location = f["leakage_location_desc"],
                Description = f["leakage_description"], Photo = photo, Latitude = f["latitude"], Longitude = f["longitude"],
                Division = f["divisionid"], SubDivision = f["subdivisionid"], Date = Now(), Remarks = "Pending",
            });
            return Answer.Message(key, $"Your complaint has been registered. Complaint No. {id}");
        }

        Answer LeakageStatus(Form f)
        {
            const string key = "ViewwaterleakageComplaintStatus";
            var list = store.Leakages.Where(l => l.Mobile == f["mobileno"]).ToList();
            if (list.Count == 0) return Answer.Message(key, "No leakage complaint found for this mobile number");
            return new(key, list.Select(l => new Row
            {
                ["lcomplaintid"] = l.Id, ["leakage_description"] = l.Description, ["leakage_location_desciption"] = l.Location,
                ["complaint_date"] = l.Date, ["remarks_by_sdo"] = l.Remarks,
            }));
        }

        Answer LeakagePhoto(Form f)
        {
            const string key = "viewwaterleakagecomplaintimage";
            var leakage = store.Leakages.FirstOrDefault(l => l.Mobile == f["mobileno"] && l.Id == f["complaintno"]);
            if (leakage == null) return Answer.Message(key, "No photo found for this complaint");
            return new(key, new[] { new Row { ["leakage_photo"] = leakage.Photo } });
        }

        // New connections and feedback

        Answer Apply(Form f)
        {
            const string key = "savenewConnectionApplicationdetails";
            var documents = f["U_R"] == "R" && f["S_N"] == "S" ? 4 : 3;
            var error = (f["applicantname"].Length == 0 ? "Please enter the applicant name" : null)
                ?? (!IsMobile(f["mobile_number"]) ? "Invalid mobile number" : null)
                ?? (f["U_R"] is not ("U" or "R") ? "Please select the area type" : null)
                ?? (f["district_code"].Length > 0 && !store.Districts.Any(d => d.Id == f["district_code"]) ? "Unknown district" : null)
                ?? (f["DivisionId"].Length > 0 && SubDivision(f["DivisionId"], f["SubDivid"]) == null ? "The sub-division is not in the division" : null)
                ?? (Enumerable.Range(1, documents).Any(i => !IsBase64(f.Raw($"fuDoc{i}"))) ? "Please upload all the documents asked for" : null);
            if (error != null) return Answer.Message(key, error);
            var id = $"WC/{DateTime.Now:yyyy}/{DateTime.Now:MM}/{++lastApplication:0000}";
            store.Applications.Add(new Application
            {
                Id = id, Mobile = f["mobile_number"], Submitted = DateTime.Now.ToString("dd/MM/yyyy"), Status = "Pending for scrutiny at the sub-division",
                Fields = f.Names.Where(n => !n.StartsWith("fuDoc") && !n.StartsWith("cAccess")).ToDictionary(n => n, n => f[n]),
                Documents = Enumerable.Range(1, 4).Select(i => f.Raw($"fuDoc{i}")).Where(IsBase64).ToList(),
            });
            return Answer.Message(key, $"Your application number is {id}");
        }

        Answer ApplicationStatus(Form f)
        {
            const string key = "getoldapplicationdetails";
            var a = store.Applications.FirstOrDefault(x => x.Id.Equals(f["ApplicationId"], StringComparison.OrdinalIgnoreCase) && x.Mobile == f["mobileno"]);
            if (a == null) return Answer.Message(key, "No application found for this application number and mobile number");
            string Field(string name) => a.Fields.TryGetValue(name, out var v) ? v : "";
            return new(key, new[] { new Row
            {
                ["FormSubmissionDate"] = a.Submitted, ["OwnerName"] = Field("OwnerName") is "" ? Field("applicantname") : Field("OwnerName"),
                ["CorrespondenseAddress"] = Field("CorrespondenceAddress"), ["statusofApplication"] = a.Status,
            } });
        }

        Answer SaveFeedback(Form f)
        {
            const string key = "savemobileappfeedback";
            var error = (!IsMobile(f["mobileno"]) ? "Invalid mobile number" : null)
                ?? (f["rating"] is not ("1" or "2" or "3" or "4" or "5") ? "Please select a rating" : null)
                ?? (f["feedback_details"].Length == 0 ? "Please enter your feedback" : null);
            if (error != null) return Answer.Message(key, error);
            store.Feedback.Add(new Feedback { Mobile = f["mobileno"], Rating = f["rating"], Text = f["feedback_details"], Date = Now() });
            return Answer.Message(key, "Thank you for your feedback");
        }

        // Helpers

        Consumer Find(string account) => store.Consumers.FirstOrDefault(c => c.Account.Equals(account?.Trim(), StringComparison.OrdinalIgnoreCase));

        Period PeriodOf(Bill b) => store.Periods.First(p => p.Id == b.Period);

        Entry SubDivision(string division, string subDivision) =>
            store.Divisions.FirstOrDefault(d => d.Id == division)?.SubDivisions.FirstOrDefault(s => s.Id == subDivision);

        static bool IsMobile(string s) => s.Length == 10 && long.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out var n) && n >= 6000000000;

        static bool IsBase64(string s) => s.Length > 0 && Convert.TryFromBase64String(s, new byte[s.Length], out _);

        static bool IsCoordinate(string s) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) && v != 0 && Math.Abs(v) <= 180;

        static decimal Amount(string s) => decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : 0;

        static string Money(decimal d) => d.ToString("0.00", CultureInfo.InvariantCulture);

        static string YesNo(bool b) => b ? "Y" : "N";

        static string Now() => DateTime.Now.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
    }
}
