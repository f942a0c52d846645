#!/usr/bin/env python3
"""Stand-in for the game's ranking server, which these machines do not have.

Listens on 127.0.0.1 only, appends each request's path and query to a log file (one line a
request), and answers every request in the "length,body" form that WebApiClient.FetchWithRetry
checks. It keeps no rankings.

    python3 stubs/ranking_server.py [--port 8750] [--log requests.log]
"""
import argparse
import http.server


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8750)
    parser.add_argument("--log", default="requests.log")
    args = parser.parse_args()

    class Handler(http.server.BaseHTTPRequestHandler):
        def do_GET(self):
            with open(args.log, "a", encoding="utf-8") as log:
                log.write(self.path + "\n")
            body = "OK"
            reply = ("%d,%s" % (len(body), body)).encode("utf-8")
            self.send_response(200)
            self.send_header("Content-Type", "text/plain; charset=utf-8")
            self.send_header("Content-Length", str(len(reply)))
            self.end_headers()
            self.wfile.write(reply)

        def log_message(self, format, *values):
            pass

    http.server.HTTPServer(("127.0.0.1", args.port), Handler).serve_forever()


if __name__ == "__main__":
    main()
