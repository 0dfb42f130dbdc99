#!/usr/bin/env python3
# Stand-in for the cloud mobility API that 009 (the notification service) POSTs to for a firm's local
# drafts (AlrodorGoAPIURL + AlrodorGoLocalDraftURI, here POST /api/LocalDraftNotifications on this machine).
#   mobility_api.py PORT DATAFILE
# DATAFILE (JSON, see firms.json): "TokenKey" (the key the service hashes its token with) and "Firms", each
# with CustomerNo, SubAccountId, FirmName, the mail settings (SettingID, TenantID, FromEmailAddress,
# ToEmailAddress, SMTPHost, Port) and DraftNotifications (DraftID, TenantID, UserID, Name, Email,
# Time_DraftCount, Expense_DraftCount).
# A request carries the headers Token and Timestamp (Unix seconds, within 5 minutes of now) and a body naming
# CustomerNo and SubAccountId; Token must be Base64(HMAC-SHA256(TokenKey, CustomerNo + FirmName + Timestamp))
# over the firm's CustomerNo and FirmName in DATAFILE. The answer is the firm's entry without FirmName and
# SubAccountId (MobilityLDN); a failure is an ErrorResponse (Message, ErrorCode, ErrorMessage, Status).
import base64, hashlib, hmac, json, sys, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

PATH = "/api/LocalDraftNotifications"
MAX_CLOCK_SKEW = 300


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    timeout = 30

    def answer(self, status, value):
        data = json.dumps(value).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def error(self, status, code, message):
        self.answer(status, {"Message": message, "ErrorCode": code, "ErrorMessage": message, "Status": False})

    def do_POST(self):
        body = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))) or b"{}")
        if self.path != PATH:
            return self.error(404, "NotFound", "No such resource: " + self.path)
        with open(sys.argv[2], encoding="utf-8") as f:
            data = json.load(f)
        firm = next((f for f in data["Firms"] if f["CustomerNo"] == body.get("CustomerNo")
                     and f["SubAccountId"] == body.get("SubAccountId")), None)
        if firm is None:
            return self.error(404, "FirmNotFound", "No firm with this customer number and sub-account")
        timestamp = self.headers.get("Timestamp", "")
        if not timestamp.isdigit() or abs(time.time() - int(timestamp)) > MAX_CLOCK_SKEW:
            return self.error(401, "InvalidTimestamp", "The timestamp is missing or out of date")
        text = (firm["CustomerNo"] + firm["FirmName"] + timestamp).encode("utf-8")
        token = base64.b64encode(hmac.new(data["TokenKey"].encode("utf-8"), text, hashlib.sha256).digest()).decode()
        if not hmac.compare_digest(token, self.headers.get("Token", "")):
            return self.error(401, "InvalidToken", "The token does not match")
        self.answer(200, {k: v for k, v in firm.items() if k not in ("FirmName", "SubAccountId")})


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
