"""SQL Server stand-in: a TDS 7.4 listener on 127.0.0.1 for Mono's System.Data.SqlClient.

Stands in for the SQL Server that the MAX data-access layer talks to, which cannot be had on these machines.
It answers PRELOGIN, LOGIN7 (any database, user and password), SQL batches, RPC sp_executesql with typed
parameters, transaction requests and the reset flag, and runs every statement for real on one SQLite file
(created from db/schema.sql when absent) through tsql.py's T-SQL rewrite. Python 3 standard library only.

Usage: python3 stubs/sqlserver/tdsserver.py --port 14330 --db data/max.db [--schema db/schema.sql] [--log FILE]
"""
import argparse
import datetime
import decimal
import os
import re
import socket
import struct
import sys
import threading
import uuid

sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
import tsql  # noqa: E402

COLLATION = bytes.fromhex('0904d00034')
TOK_COLMETADATA, TOK_ROW, TOK_DONE, TOK_DONEPROC, TOK_DONEINPROC = 0x81, 0xD1, 0xFD, 0xFE, 0xFF
TOK_RETURNSTATUS, TOK_ERROR, TOK_LOGINACK, TOK_ENVCHANGE = 0x79, 0xAA, 0xAD, 0xE3
DONE_MORE, DONE_ERROR, DONE_COUNT, DONE_ATTN = 0x01, 0x02, 0x10, 0x20

FIXED_LEN = {0x1F: 0, 0x30: 1, 0x32: 1, 0x34: 2, 0x38: 4, 0x7F: 8, 0x3A: 4, 0x3B: 4, 0x3C: 8, 0x3D: 8, 0x3E: 8, 0x7A: 4}
BYTELEN = {0x24, 0x26, 0x68, 0x6D, 0x6E, 0x6F, 0x6A, 0x6C, 0x28, 0x29, 0x2A, 0x2B}
USHORTLEN = {0xA5, 0xA7, 0xAD, 0xAF, 0xE7, 0xEF}
LONGLEN = {0x23, 0x63, 0x22}
LOG = sys.stderr
ISO_DT = re.compile(r'^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}(\.\d+)?$')


def ucs2(s):
    return s.encode('utf-16-le')


def b_varchar(s):
    return bytes([len(s)]) + ucs2(s)


def envchange(typ, new, old=b''):
    body = bytes([typ]) + (bytes([len(new)]) + new + bytes([len(old)]) + old if isinstance(new, bytes)
                           else b_varchar(new) + b_varchar(old))
    return bytes([TOK_ENVCHANGE]) + struct.pack('<H', len(body)) + body


def done(tok, status, curcmd=0, rowcount=0):
    return bytes([tok]) + struct.pack('<HHQ', status, curcmd, rowcount)


def error_token(number, msg):
    body = struct.pack('<iBB', number, 1, 16) + struct.pack('<H', len(msg)) + ucs2(msg) + b_varchar('SQLSTANDIN') \
        + b_varchar('') + struct.pack('<i', 1)
    return bytes([TOK_ERROR]) + struct.pack('<H', len(body)) + body


# ---------------------------------------------------------------- result sets

def column_kind(values):
    kinds = set()
    extra = None
    for v in values:
        if v is None:
            continue
        if isinstance(v, tsql.TV):
            kinds.add(v.kind)
            extra = v.extra or extra
        elif isinstance(v, bool):
            kinds.add('bit')
        elif isinstance(v, int):
            kinds.add('int' if -2 ** 31 <= v < 2 ** 31 else 'bigint')
        elif isinstance(v, float):
            kinds.add('float')
        elif isinstance(v, bytes):
            kinds.add('varbinary')
        else:
            kinds.add('datetime' if ISO_DT.match(v) else 'nvarchar')
    if not kinds:
        return 'nvarchar', None
    if len(kinds) == 1:
        return kinds.pop(), extra
    if kinds <= {'int', 'bigint', 'smallint', 'tinyint'}:
        return 'bigint', None
    if kinds <= {'int', 'bigint', 'smallint', 'tinyint', 'float', 'real', 'decimal'}:
        return 'float', None
    return 'nvarchar', None


def plain(v):
    return v.value if isinstance(v, tsql.TV) else v


INT_SIZES = {'int': 4, 'smallint': 2, 'tinyint': 1, 'bigint': 8}


def type_info(kind, extra, long_values):
    if kind in INT_SIZES:
        return bytes([0x26, INT_SIZES[kind]])
    if kind == 'bit':
        return bytes([0x68, 1])
    if kind == 'datetime':
        return bytes([0x6F, 8])
    if kind == 'decimal':
        p, s = extra or (38, 10)
        return bytes([0x6A, 17, p, s])
    if kind in ('float', 'real'):
        return bytes([0x6D, 8 if kind == 'float' else 4])
    if kind == 'varbinary':
        return bytes([0xA5]) + struct.pack('<H', 0xFFFF if long_values else 8000)
    return bytes([0xE7]) + struct.pack('<H', 0xFFFF if long_values else 8000) + COLLATION


def plp(data):
    if data is None:
        return b'\xff' * 8
    return struct.pack('<Q', len(data)) + (struct.pack('<I', len(data)) + data if data else b'') + b'\0\0\0\0'


def encode(kind, extra, long_values, v):
    if kind in INT_SIZES:
        n = INT_SIZES[kind]
        return b'\0' if v is None else bytes([n]) + int(v).to_bytes(n, 'little', signed=n > 1)
    if kind == 'bit':
        return b'\0' if v is None else bytes([1, 1 if v else 0])
    if kind == 'datetime':
        if v is None:
            return b'\0'
        if not isinstance(v, datetime.datetime):
            v = tsql.parse_datetime(v)
        days = (v.date() - datetime.date(1900, 1, 1)).days
        secs = v.hour * 3600 + v.minute * 60 + v.second + v.microsecond / 1e6
        return bytes([8]) + struct.pack('<iI', days, int(round(secs * 300)))
    if kind == 'decimal':
        if v is None:
            return b'\0'
        s = (extra or (38, 10))[1]
        d = int(decimal.Decimal(str(v)).scaleb(s).to_integral_value(decimal.ROUND_HALF_UP))
        return bytes([17, 1 if d >= 0 else 0]) + abs(d).to_bytes(16, 'little')
    if kind in ('float', 'real'):
        return b'\0' if v is None else bytes([8]) + struct.pack('<d', float(v)) if kind == 'float' \
            else bytes([4]) + struct.pack('<f', float(v))
    if kind == 'varbinary':
        data = None if v is None else bytes(v)
    else:
        data = None if v is None else ucs2(v if isinstance(v, str) else str(v))
    if long_values:
        return plp(data)
    return b'\xff\xff' if data is None else struct.pack('<H', len(data)) + data


def resultset(cols, rows):
    out = bytes([TOK_COLMETADATA]) + struct.pack('<H', len(cols))
    specs = []
    for i, name in enumerate(cols):
        values = [r[i] for r in rows]
        kind, extra = column_kind(values)
        if kind == 'nvarchar':
            long_values = any(v is not None and len(str(plain(v))) > 4000 for v in values)
        else:
            long_values = kind == 'varbinary' and any(v is not None and len(plain(v)) > 8000 for v in values)
        specs.append((kind, extra, long_values))
        name = name if name and len(name) <= 128 else ''  # longer than a name can be: an expression's text, sent unnamed
        out += struct.pack('<IH', 0, 0x0009) + type_info(kind, extra, long_values) + b_varchar(name)
    for r in rows:
        out += bytes([TOK_ROW]) + b''.join(encode(k, e, lv, plain(v)) for (k, e, lv), v in zip(specs, r))
    return out


def run_batch(db, sql, params, rpc):
    """Token stream for one batch: result sets and DONE tokens; errors as ERROR + DONE_ERROR."""
    tok = TOK_DONEINPROC if rpc else TOK_DONE
    try:
        results = db.execute(sql, params)
    except tsql.SqlError as e:
        print(f'error {e.number}: {e} in: {" ".join(sql.split())[:300]}', file=LOG, flush=True)
        return error_token(e.number, str(e)) + done(tok, DONE_ERROR | (DONE_MORE if rpc else 0))
    out = b''
    for n, (cols, rows, count, curcmd) in enumerate(results):
        more = DONE_MORE if rpc or n < len(results) - 1 else 0
        if cols is not None:
            out += resultset(cols, rows)
        out += done(tok, more | (DONE_COUNT if count >= 0 else 0), curcmd, max(count, 0))
    return out or done(tok, DONE_MORE if rpc else 0)


# ---------------------------------------------------------------- request decoding

class Reader:
    def __init__(self, b, pos=0):
        self.b, self.p = b, pos

    def take(self, n):
        v = self.b[self.p:self.p + n]
        if len(v) < n:
            raise EOFError
        self.p += n
        return v

    def u8(self):
        return self.take(1)[0]

    def u16(self):
        return struct.unpack('<H', self.take(2))[0]

    def u32(self):
        return struct.unpack('<I', self.take(4))[0]

    def skip_headers(self):
        self.take(self.u32() - 4)


def read_param_value(r):
    t = r.u8()
    ti = {'type': t}
    if t in FIXED_LEN:
        ti['fixed'] = FIXED_LEN[t]
    elif t in (0x6A, 0x6C):
        ti['maxlen'], ti['precision'], ti['scale'] = r.u8(), r.u8(), r.u8()
    elif t in (0x29, 0x2A, 0x2B):
        ti['scale'] = r.u8()
    elif t in BYTELEN and t != 0x28:
        ti['maxlen'] = r.u8()
    elif t in USHORTLEN:
        ti['maxlen'] = r.u16()
        if t in (0xA7, 0xAF, 0xE7, 0xEF):
            r.take(5)
    elif t in LONGLEN:
        ti['maxlen'] = r.u32()
        if t in (0x23, 0x63):
            r.take(5)
    elif t != 0x28:
        raise ValueError(f'parameter type 0x{t:02x} not supported')
    if 'fixed' in ti:
        raw = r.take(ti['fixed'])
    elif t in BYTELEN:
        n = r.u8()
        raw = None if n == 0 else r.take(n)
    elif t in USHORTLEN and ti['maxlen'] == 0xFFFF:
        total = struct.unpack('<Q', r.take(8))[0]
        raw = None
        if total != 0xFFFFFFFFFFFFFFFF:
            raw = b''
            while True:
                n = r.u32()
                if n == 0:
                    break
                raw += r.take(n)
    elif t in USHORTLEN:
        n = r.u16()
        raw = None if n == 0xFFFF else r.take(n)
    else:
        n = r.u32()
        raw = None if n == 0xFFFFFFFF else r.take(n)
    return interpret(ti, raw)


def interpret(ti, raw):
    if raw is None:
        return None
    t = ti['type']
    if t in (0x26, 0x30, 0x34, 0x38, 0x7F):
        return int.from_bytes(raw, 'little', signed=len(raw) > 1)
    if t in (0x68, 0x32):
        return bool(raw[0])
    if t in (0xE7, 0xEF, 0x63):
        return raw.decode('utf-16-le')
    if t in (0xA7, 0xAF, 0x23):
        return raw.decode('latin-1')
    if t in (0x6A, 0x6C):
        return (1 if raw[0] == 1 else -1) * decimal.Decimal(int.from_bytes(raw[1:], 'little')).scaleb(-ti['scale'])
    if t in (0x6E, 0x3C, 0x7A):
        v = struct.unpack('<i', raw)[0] if len(raw) == 4 else (struct.unpack('<i', raw[:4])[0] << 32) + struct.unpack('<I', raw[4:])[0]
        return decimal.Decimal(v).scaleb(-4)
    if t in (0x6D, 0x3E, 0x3B):
        return struct.unpack('<d' if len(raw) == 8 else '<f', raw)[0]
    if t in (0x6F, 0x3D, 0x3A):
        if len(raw) == 8:
            days, ticks = struct.unpack('<iI', raw)
            return datetime.datetime(1900, 1, 1) + datetime.timedelta(days=days, milliseconds=round(ticks * 10 / 3))
        days, mins = struct.unpack('<HH', raw)
        return datetime.datetime(1900, 1, 1) + datetime.timedelta(days=days, minutes=mins)
    if t == 0x28:
        return datetime.datetime(1, 1, 1) + datetime.timedelta(days=int.from_bytes(raw, 'little'))
    if t == 0x2A:
        sc = ti['scale']
        tl = len(raw) - 3
        ticks = int.from_bytes(raw[:tl], 'little')
        days = int.from_bytes(raw[tl:], 'little')
        return datetime.datetime(1, 1, 1) + datetime.timedelta(days=days, microseconds=ticks * 10 ** 6 // 10 ** sc)
    if t == 0x24:
        return str(uuid.UUID(bytes_le=raw))
    return raw


def decode_rpc(payload):
    r = Reader(payload)
    r.skip_headers()
    calls = []
    while r.p < len(payload):
        nl = r.u16()
        proc = r.u16() if nl == 0xFFFF else r.take(nl * 2).decode('utf-16-le')
        r.u16()
        params = []
        while r.p < len(payload) and payload[r.p] not in (0x80, 0xFF, 0xFE):
            name = r.take(r.u8() * 2).decode('utf-16-le')
            r.u8()
            params.append((name, read_param_value(r)))
        calls.append((proc, params))
        if r.p < len(payload):
            r.u8()
    return calls


# ---------------------------------------------------------------- connection

class Conn:
    def __init__(self, sock, db):
        self.s, self.db, self.pktsize = sock, db, 4096

    def recv_exact(self, n):
        buf = b''
        while len(buf) < n:
            d = self.s.recv(n - len(buf))
            if not d:
                raise EOFError
            buf += d
        return buf

    def read_message(self):
        payload, first = b'', None
        while True:
            typ, status, length = struct.unpack('>BBH', self.recv_exact(4))
            self.recv_exact(4)
            first = status if first is None else first
            payload += self.recv_exact(length - 8)
            if status & 0x01:
                return typ, first, payload

    def send(self, payload):
        size = self.pktsize - 8
        chunks = [payload[i:i + size] for i in range(0, len(payload), size)] or [b'']
        for i, c in enumerate(chunks):
            hdr = struct.pack('>BBHHBB', 0x04, 1 if i == len(chunks) - 1 else 0, len(c) + 8, 0x33, (i + 1) & 0xFF, 0)
            self.s.sendall(hdr + c)

    def run(self):
        try:
            while True:
                typ, status, payload = self.read_message()
                if typ == 0x12:
                    self.send(prelogin_reply())
                elif typ == 0x10:
                    self.pktsize = struct.unpack('<I', payload[8:12])[0] or 4096
                    off, ln = struct.unpack('<HH', payload[68:72])
                    dbname = payload[off:off + ln * 2].decode('utf-16-le') or 'master'
                    body = bytes([1, 0x74, 0, 0, 4]) + b_varchar('Microsoft SQL Server') + bytes([15, 0, 0x07, 0xD0])
                    self.send(envchange(1, dbname, 'master') + envchange(7, COLLATION) + envchange(2, 'us_english', '')
                              + bytes([TOK_LOGINACK]) + struct.pack('<H', len(body)) + body
                              + envchange(4, str(self.pktsize), str(self.pktsize)) + done(TOK_DONE, 0))
                elif typ == 0x01:
                    r = Reader(payload)
                    r.skip_headers()
                    self.send(run_batch(self.db, payload[r.p:].decode('utf-16-le'), {}, rpc=False))
                elif typ == 0x03:
                    out = b''
                    calls = decode_rpc(payload)
                    for n, (proc, params) in enumerate(calls):
                        if proc == 10:
                            out += run_batch(self.db, params[0][1] if params else '', dict(params[2:]), rpc=True)
                        else:
                            name = proc if isinstance(proc, str) else f'procedure {proc}'
                            out += error_token(2812, f"Could not find stored procedure '{name}'.") \
                                + done(TOK_DONEINPROC, DONE_ERROR | DONE_MORE)
                        out += bytes([TOK_RETURNSTATUS]) + struct.pack('<i', 0)
                        out += done(TOK_DONEPROC, 0 if n == len(calls) - 1 else DONE_MORE, 0xE0)
                    self.send(out)
                elif typ == 0x0E:
                    r = Reader(payload)
                    r.skip_headers()
                    req = r.u16()
                    desc = struct.pack('<Q', 1)
                    tx = {5: 'BEGIN', 7: 'COMMIT', 8: 'ROLLBACK'}.get(req)
                    if tx:
                        with self.db.lock:
                            try:
                                self.db.con.execute(tx)
                            except tsql.sqlite3.Error:
                                pass
                    env = envchange(8, desc) if req == 5 else envchange(9 if req == 7 else 10, b'', desc) if tx else b''
                    self.send(env + done(TOK_DONE, 0))
                elif typ == 0x06:
                    self.send(done(TOK_DONE, DONE_ATTN))
        except (EOFError, ConnectionError, OSError):
            pass
        finally:
            self.s.close()


def prelogin_reply():
    opts = [(0x00, bytes([15, 0, 0x07, 0xD0, 0, 0])), (0x01, bytes([0x02])), (0x02, bytes([0])), (0x03, b''),
            (0x04, bytes([0]))]
    head, data, base = b'', b'', 5 * len(opts) + 1
    for tok, d in opts:
        head += struct.pack('>BHH', tok, base + len(data), len(d))
        data += d
    return head + b'\xff' + data


def main():
    here = os.path.dirname(os.path.abspath(__file__))
    ap = argparse.ArgumentParser(description='SQL Server stand-in (TDS 7.4 over SQLite)')
    ap.add_argument('--port', type=int, default=14330)
    ap.add_argument('--db', required=True)
    ap.add_argument('--schema', default=os.path.join(here, '..', '..', 'db', 'schema.sql'))
    ap.add_argument('--log', help='file for the statements that failed (default: standard error)')
    a = ap.parse_args()
    global LOG
    if a.log:
        LOG = open(a.log, 'a', encoding='utf-8')
    os.makedirs(os.path.dirname(os.path.abspath(a.db)), exist_ok=True)
    db = tsql.Database(a.db, a.schema)
    s = socket.socket()
    s.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    s.bind(('127.0.0.1', a.port))
    s.listen(32)
    print(f'SQL Server stand-in listening on 127.0.0.1:{a.port}, database {a.db}', flush=True)
    while True:
        c, _ = s.accept()
        threading.Thread(target=Conn(c, db).run, daemon=True).start()


if __name__ == '__main__':
    main()
