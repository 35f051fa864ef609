"""SQL Server stand-in, engine half: runs T-SQL on SQLite.

Loads db/schema.sql (T-SQL CREATE TABLE) into a SQLite file, rewrites each T-SQL batch to SQLite by general rules
(TOP, NOLOCK hints, ISNULL, GETDATE, SCOPE_IDENTITY, OUTPUT INSERTED, CONVERT/CAST/TRY_CAST, STUFF + FOR XML PATH,
string +, several statements in one text, DECLARE/SET, UPDATE TOP / UPDATE ... FROM, COLLATE and LIKE under _CI_AI,
ISNUMERIC, dbo., [brackets]) and executes it for real; the schema's CREATE TRIGGER ... AFTER runs as SQLite triggers.
Result columns carry the SQL Server type of the table column they come from.
"""
import datetime
import decimal
import functools
import re
import sqlite3
import threading
import unicodedata

# ---------------------------------------------------------------- typed values (column kinds for TDS)


class TV:
    """A value read from a table column, with the kind of its declared SQL Server type."""
    __slots__ = ('kind', 'value', 'extra')

    def __init__(self, kind, value, extra=None):
        self.kind, self.value, self.extra = kind, value, extra


DT_FORMATS = ('%Y-%m-%d %H:%M:%S.%f', '%Y-%m-%d %H:%M:%S', '%Y-%m-%d %H:%M', '%Y-%m-%dT%H:%M:%S.%f',
              '%Y-%m-%dT%H:%M:%S', '%Y-%m-%d', '%d/%m/%Y %H:%M:%S', '%d/%m/%Y %H:%M', '%d/%m/%Y', '%H:%M:%S', '%H:%M')


@functools.lru_cache(maxsize=4096)
def parse_datetime(s):
    s = ' '.join(str(s).split())
    for f in DT_FORMATS:
        try:
            d = datetime.datetime.strptime(s, f)
            return d.replace(year=1900, month=1, day=1) if f.startswith('%H') else d
        except ValueError:
            pass
    return None


def dt_text(d):
    return d.strftime('%Y-%m-%d %H:%M:%S.%f')[:23]


def _conv(kind):
    def conv(raw):
        s = raw.decode('utf-8', 'replace') if isinstance(raw, bytes) else str(raw)
        try:
            if kind in ('int', 'smallint', 'tinyint', 'bigint'):
                return TV(kind, int(float(s)) if '.' in s or 'e' in s.lower() else int(s))
            if kind == 'bit':
                return TV(kind, s.strip().lower() in ('1', 'true', '1.0'))
            if kind == 'datetime':
                d = parse_datetime(s)
                return TV(kind, d) if d else TV('nvarchar', s)
            if kind == 'float' or kind == 'real':
                return TV(kind, float(s))
            if kind == 'varbinary':
                return TV(kind, bytes(raw))
        except ValueError:
            return TV('nvarchar', s)
        return TV('nvarchar', s)
    return conv


for _k in ('int', 'smallint', 'tinyint', 'bigint', 'bit', 'datetime', 'float', 'real', 'varbinary'):
    sqlite3.register_converter(_k, _conv(_k))


def _decimal_conv(p, s):
    def conv(raw):
        try:
            return TV('decimal', decimal.Decimal(raw.decode()).quantize(decimal.Decimal(1).scaleb(-s)), (p, s))
        except (decimal.InvalidOperation, ValueError):
            return TV('nvarchar', raw.decode('utf-8', 'replace'))
    return conv


TYPE_MAP = {'int': 'int', 'integer': 'int', 'smallint': 'smallint', 'tinyint': 'tinyint', 'bigint': 'bigint',
            'bit': 'bit', 'datetime': 'datetime', 'datetime2': 'datetime', 'smalldatetime': 'datetime',
            'date': 'datetime', 'time': 'datetime', 'float': 'float', 'real': 'real', 'varbinary': 'varbinary',
            'binary': 'varbinary', 'image': 'varbinary', 'uniqueidentifier': 'nvarchar'}


def column_type(tsql_type):
    """T-SQL column type -> (SQLite declared type, collation)."""
    m = re.match(r'(\w+)\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+))?\s*\))?', tsql_type.strip())
    name = m.group(1).lower()
    if name in ('decimal', 'numeric', 'money', 'smallmoney'):
        p, s = (19, 4) if 'money' in name else (int(m.group(2) or 18), int(m.group(3) or 0))
        decl = f'decimal_{p}_{s}'
        sqlite3.register_converter(decl, _decimal_conv(p, s))
        return decl, ''
    kind = TYPE_MAP.get(name, 'nvarchar')
    return kind, {'nvarchar': ' COLLATE NOCASE', 'datetime': ' COLLATE DT'}.get(kind, '')


# ---------------------------------------------------------------- functions and collations registered in SQLite


def tsql_convert(typename, value, style=None, scale=None):
    """CONVERT(type, value[, style]) and CAST(value AS type); scale: that of the decimal column the value comes from."""
    if value is None:
        return None
    m = re.match(r'\s*(\w+)\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+))?\s*\))?', typename)
    t, n = m.group(1).lower(), m.group(2)
    if t in ('int', 'integer', 'bigint', 'smallint', 'tinyint'):
        return int(float(value)) if not isinstance(value, bool) else int(value)
    if t in ('bit',):
        return 1 if str(value).lower() in ('1', 'true', '1.0') else 0
    if t in ('decimal', 'numeric', 'money'):
        p, scale = (19, 4) if t == 'money' else (int(n or 18), int(m.group(3) or 0))
        q = decimal.Decimal(str(value)).quantize(decimal.Decimal(1).scaleb(-scale), decimal.ROUND_HALF_UP)
        return f'{DECIMAL_MARK}{p},{scale}|{q}'  # the result column is decimal(p,s), as on SQL Server
    if t in ('float', 'real'):
        return float(value)
    if t in ('date', 'datetime', 'datetime2', 'smalldatetime'):
        d = parse_datetime(value)
        if d is None:
            raise ValueError(f'Conversion failed when converting date and/or time from character string: {value}')
        return dt_text(d.replace(hour=0, minute=0, second=0, microsecond=0) if t == 'date' else d)
    # character types
    if style in (103, 108) and isinstance(value, str) and parse_datetime(value):
        d = parse_datetime(value)
        value = d.strftime('%d/%m/%Y') if style == 103 else d.strftime('%H:%M:%S')
    elif scale is not None and isinstance(value, (int, float)):
        value = f'{decimal.Decimal(str(value)):.{scale}f}'
    elif isinstance(value, float) and value.is_integer():
        value = str(int(value))
    s = str(value)
    length = 30 if n is None else (None if n.lower() == 'max' else int(n))
    if length is not None:
        s = s[:length]
        if t in ('char', 'nchar'):
            s = s.ljust(length)
    return s


DECIMAL_MARK = '\x01decimal:'


def typed(v):
    """A value from tsql_convert(decimal) -> TV('decimal'); any other value as it is."""
    if isinstance(v, str) and v.startswith(DECIMAL_MARK):
        ps, q = v[len(DECIMAL_MARK):].split('|')
        return TV('decimal', decimal.Decimal(q), tuple(int(x) for x in ps.split(',')))
    return v


def tsql_trycast(typename, value):
    try:
        return tsql_convert(typename, value)
    except (ValueError, TypeError, decimal.InvalidOperation):
        return None


def isnumeric(v):
    if v is None:
        return 0
    if isinstance(v, (int, float)):
        return 1
    try:
        float(str(v).strip().replace('$', '').replace(',', '') or 'x')
        return 1
    except ValueError:
        return 0


def stuff(s, start, length, repl):
    if s is None or start is None or start < 1 or start > len(s):
        return None
    return s[:start - 1] + (repl or '') + s[start - 1 + length:]


def xml_text(v):
    if v is None:
        return None
    return str(v).replace('&', '&amp;').replace('<', '&lt;').replace('>', '&gt;')


def fold(s, accents):
    s = s.casefold()
    if accents:
        s = ''.join(c for c in unicodedata.normalize('NFD', s) if not unicodedata.combining(c))
    return s


def like_ai(pattern, value):
    """LIKE under a _CI_AI collation (SQLite's LIKE ignores collations): case and accents ignored."""
    if pattern is None or value is None:
        return None
    rx = ''.join('.*' if c == '%' else '.' if c == '_' else re.escape(c) for c in fold(str(pattern), True))
    return re.fullmatch(rx, fold(str(value), True), re.S) is not None


def cmp(a, b):
    return (a > b) - (a < b)


def collate_dt(a, b):
    da, db = parse_datetime(a), parse_datetime(b)
    return cmp(da, db) if da and db else cmp(a, b)


def serverproperty(name):
    return {'engineedition': 3, 'productversion': '15.0.2000.5', 'edition': 'Developer Edition'}.get(str(name).lower())


# ---------------------------------------------------------------- tokenizer

TOKEN = re.compile(r"""
    (?P<ws>\s+|--[^\n]*|/\*.*?\*/)
  | (?P<str>[Nn]?'(?:[^']|'')*')
  | (?P<br>\[[^\]]*\])
  | (?P<dq>"[^"]*")
  | (?P<param>@@?\w+)
  | (?P<num>\d+(?:\.\d+)?(?:[eE][-+]?\d+)?|\.\d+)
  | (?P<word>[A-Za-z_\#][\w\#$]*)
  | (?P<op><>|!=|>=|<=|\|\||[-+*/%=<>(),.;&|^~!])
""", re.S | re.X)


class T:
    """A token; a group token holds the rewritten text of a parenthesised part or function call."""
    __slots__ = ('kind', 'text', 'strish')

    def __init__(self, kind, text, strish=False):
        self.kind, self.text, self.strish = kind, text, strish

    def up(self):
        return self.text.upper() if self.kind == 'word' else None

    def __repr__(self):
        return f'{self.kind}:{self.text}'


def tokenize(sql):
    out, pos = [], 0
    while pos < len(sql):
        m = TOKEN.match(sql, pos)
        if not m:
            raise ValueError(f"Incorrect syntax near '{sql[pos:pos + 20]}'")
        pos = m.end()
        k = m.lastgroup
        v = m.group()
        if k == 'ws':
            continue
        if k == 'str':
            out.append(T('str', v[1:] if v[0] in 'Nn' else v, True))
        elif k in ('br', 'dq'):
            out.append(T('word', '"' + v[1:-1] + '"'))
        elif k == 'param':
            out.append(T('param', v.lower()))
        else:
            out.append(T(k, v))
    return out


def is_kw(t, *words):
    return t is not None and t.kind == 'word' and t.text.upper() in words


def matching(toks, i):
    """Index of the ')' that closes the '(' at toks[i]."""
    depth = 0
    for j in range(i, len(toks)):
        if toks[j].text == '(' and toks[j].kind == 'op':
            depth += 1
        elif toks[j].text == ')' and toks[j].kind == 'op':
            depth -= 1
            if depth == 0:
                return j
    raise ValueError("Incorrect syntax: missing ')'")


def split_args(toks):
    args, cur, depth = [], [], 0
    for t in toks:
        if t.kind == 'op' and t.text == '(':
            depth += 1
        elif t.kind == 'op' and t.text == ')':
            depth -= 1
        if depth == 0 and t.kind == 'op' and t.text == ',':
            args.append(cur)
            cur = []
        else:
            cur.append(t)
    args.append(cur)
    return args


def text(toks):
    return ' '.join(t.text for t in toks)


# ---------------------------------------------------------------- batch splitting

STMT_START = ('INSERT', 'UPDATE', 'DELETE', 'DECLARE', 'SELECT', 'SET', 'WITH', 'IF', 'EXEC', 'EXECUTE', 'MERGE')


def normalize(toks):
    """Drops dbo. prefixes and NOLOCK hints."""
    out, i = [], 0
    while i < len(toks):
        t = toks[i]
        if t.kind == 'word' and t.text.strip('"').lower() == 'dbo' and i + 1 < len(toks) and toks[i + 1].text == '.':
            i += 2
            continue
        if t.text == '(' and i + 2 < len(toks) and is_kw(toks[i + 1], 'NOLOCK', 'ROWLOCK', 'READPAST', 'UPDLOCK') \
                and toks[i + 2].text == ')':
            if out and is_kw(out[-1], 'WITH'):
                out.pop()
            i += 3
            continue
        out.append(t)
        i += 1
    return out


def split_batch(toks):
    stmts, cur, depth = [], [], 0
    for t in toks:
        if t.kind == 'op' and t.text == ';' and depth == 0:
            if cur:
                stmts.append(cur)
            cur = []
            continue
        if t.kind == 'op' and t.text == '(':
            depth += 1
        elif t.kind == 'op' and t.text == ')':
            depth -= 1
        if depth == 0 and cur and t.kind == 'word' and t.text.upper() in STMT_START and starts_new(cur, t):
            stmts.append(cur)
            cur = []
        cur.append(t)
    if cur:
        stmts.append(cur)
    return stmts


def starts_new(cur, t):
    head = cur[0].up()
    kw = t.text.upper()
    prev = cur[-1]
    if is_kw(prev, 'UNION', 'ALL', 'EXCEPT', 'INTERSECT', 'AS', 'INTO'):
        return False
    top = [x.up() for x in depth0(cur)]
    if kw == 'SELECT':
        if head == 'INSERT':
            return 'VALUES' in top or 'SELECT' in top
        if head == 'WITH':
            return 'SELECT' in top[1:] or 'INSERT' in top or 'UPDATE' in top or 'DELETE' in top
        return True
    if kw == 'SET':
        return not (head == 'UPDATE' and 'SET' not in top)
    if kw in ('INSERT', 'UPDATE', 'DELETE') and head == 'WITH':
        return 'INSERT' in top or 'UPDATE' in top or 'DELETE' in top or 'SELECT' in top[1:]
    return True


def depth0(toks):
    out, depth = [], 0
    for t in toks:
        if t.kind == 'op' and t.text == '(':
            depth += 1
        elif t.kind == 'op' and t.text == ')':
            depth -= 1
        elif depth == 0:
            out.append(t)
    return out


# ---------------------------------------------------------------- rewriting

STRING_FUNCS = {'UPPER', 'LOWER', 'SUBSTRING', 'SUBSTR', 'LTRIM', 'RTRIM', 'TRIM', 'REPLACE', 'LEFT', 'RIGHT',
                'STUFF', 'CONCAT', 'FORMAT'}
CHAR_TYPES = ('CHAR', 'NCHAR', 'VARCHAR', 'NVARCHAR', 'TEXT', 'NTEXT')
KEYWORDS = {'IN', 'EXISTS', 'VALUES', 'AS', 'ON', 'AND', 'OR', 'NOT', 'FROM', 'JOIN', 'WHERE', 'SELECT', 'INTO',
            'THEN', 'ELSE', 'WHEN', 'CASE', 'UNION', 'ALL', 'SET', 'BY', 'HAVING', 'OVER', 'TOP', 'IS', 'LIKE', 'END'}
NUMERIC_CAST = ('INT', 'INTEGER', 'BIGINT', 'SMALLINT', 'TINYINT', 'FLOAT', 'REAL')


def rw_level(toks):
    """Rewrites one level (a statement or the inside of parentheses); inner groups become single tokens."""
    out, i = [], 0
    while i < len(toks):
        t = toks[i]
        nxt = toks[i + 1] if i + 1 < len(toks) else None
        if t.kind == 'word' and nxt is not None and nxt.text == '(' and nxt.kind == 'op' and t.text.upper() not in KEYWORDS \
                and not is_kw(toks[i + 2] if i + 2 < len(toks) else None, 'SELECT'):
            j = matching(toks, i + 1)
            out.append(rw_call(t.text, toks[i + 2:j]))
            i = j + 1
            continue
        if t.kind == 'op' and t.text == '(':
            j = matching(toks, i)
            inner = rw_level(toks[i + 1:j])
            out.append(T('grp', '(' + text(inner) + ')', len(inner) == 1 and inner[0].strish))
            i = j + 1
            continue
        if t.kind == 'word' and t.text.upper() == 'COLLATE' and nxt is not None:
            out.append(T('word', 'COLLATE ' + ('CI_AI' if '_AI' in nxt.text.upper() else 'NOCASE')))
            i += 2
            continue
        out.append(t)
        i += 1
    for k, t in enumerate(out):  # the MATCH operator calls like_ai
        if is_kw(t, 'LIKE') and any(x.text == 'COLLATE CI_AI' for x in out[max(k - 2, 0):k + 3]):
            out[k] = T('word', 'MATCH')
    return select_rules(string_plus(out))


def rw_call(name, args_toks):
    up = name.upper()
    if up in ('CAST', 'TRY_CAST'):
        depth, k = 0, None
        for i, t in enumerate(args_toks):
            depth += (t.text == '(') - (t.text == ')') if t.kind == 'op' else 0
            if depth == 0 and is_kw(t, 'AS'):
                k = i
        expr, typ = text(rw_level(args_toks[:k])), text(args_toks[k + 1:]).replace(' ', '')
        tname = typ.split('(')[0].upper()
        if up == 'CAST' and tname in NUMERIC_CAST:
            return T('grp', f'CAST({expr} AS {typ})')
        fn = 'tsql_trycast' if up == 'TRY_CAST' else 'tsql_convert'
        scale = decimal_scale(args_toks[:k]) if tname in CHAR_TYPES and up == 'CAST' else None
        return T('grp', f"{fn}('{typ}', {expr}" + (f', NULL, {scale})' if scale is not None else ')'), tname in CHAR_TYPES)
    args = [rw_level(a) for a in split_args(args_toks)] if args_toks else []
    if up == 'CONVERT':
        typ = text(args_toks[:len(split_args(args_toks)[0])]).replace(' ', '')
        rest = ', '.join(text(a) for a in args[1:])
        scale = decimal_scale(split_args(args_toks)[1]) if typ.split('(')[0].upper() in CHAR_TYPES and len(args) == 2 else None
        rest += f', NULL, {scale}' if scale is not None else ''
        return T('grp', f"tsql_convert('{typ}', {rest})", typ.split('(')[0].upper() in CHAR_TYPES)
    body = ', '.join(text(a) for a in args)
    if up == 'ISNULL':
        return T('grp', f'IFNULL({body})', any(len(a) == 1 and a[0].strish for a in args))
    if up == 'GETDATE' or up == 'SYSDATETIME':
        return T('grp', "strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')")
    if up == 'SCOPE_IDENTITY':
        return T('param', '@__scope_identity')
    if up == 'LEN':
        return T('grp', f'length(rtrim({body}))')
    if up == 'CHARINDEX':
        return T('grp', f'instr({text(args[1])}, {text(args[0])})')
    if up == 'SUBSTRING':
        return T('grp', f'substr({body})', True)
    return T('grp', f'{name}({body})', up in STRING_FUNCS)


SCALES = {}  # (table, column) -> scale of the schema's decimal and money columns (money shows 2 places as text)
ALIASES = {}  # table or alias -> table, for the statement being rewritten
NOT_ALIAS = KEYWORDS | {'INNER', 'LEFT', 'RIGHT', 'JOIN', 'CROSS', 'FULL', 'OUTER', 'ORDER', 'GROUP', 'OUTPUT', 'WITH'}


def aliases(toks):
    out = {}
    tables = {tb for tb, _ in SCALES}
    for i, t in enumerate(toks):
        name = t.text.strip('"').lower()
        if t.kind == 'word' and name in tables:
            out[name] = name
            a = toks[i + 2] if i + 2 < len(toks) and is_kw(toks[i + 1], 'AS') else toks[i + 1] if i + 1 < len(toks) else None
            if a is not None and a.kind == 'word' and a.up() not in NOT_ALIAS:
                out[a.text.strip('"').lower()] = name
    return out


def decimal_scale(toks):
    """Scale of the decimal column that an expression starts from (e.g. ISNULL(P.Valor, 0)); None for other types."""
    for i, t in enumerate(toks):
        if t.kind == 'word' and not (i + 1 < len(toks) and toks[i + 1].text in ('.', '(')):
            col = t.text.strip('"').lower()
            q = toks[i - 2].text.strip('"').lower() if i > 1 and toks[i - 1].text == '.' else None
            return next((SCALES[(tb, col)] for tb in ([ALIASES.get(q)] if q else ALIASES.values()) if (tb, col) in SCALES), None)
    return None


def string_plus(toks):
    """'+' is concatenation when an operand beside it is text (a literal or a text-valued call)."""
    out = list(toks)
    for i, t in enumerate(out):
        if t.kind == 'op' and t.text == '+' and 0 < i < len(out) - 1 and (out[i - 1].strish or out[i + 1].strish):
            out[i] = T('op', '||')
            out[i - 1].strish = out[i + 1].strish = True
    return out


def select_rules(toks):
    """TOP n -> LIMIT n; SELECT x FROM ... FOR XML PATH('') -> group_concat."""
    out = list(toks)
    limit = None
    for i, t in enumerate(out):
        if is_kw(t, 'SELECT'):
            j = i + 1
            if j < len(out) and is_kw(out[j], 'DISTINCT'):
                j += 1
            if j + 1 < len(out) and is_kw(out[j], 'TOP'):
                limit = out[j + 1].text
                del out[j:j + 2]
                if j < len(out) and is_kw(out[j], 'PERCENT'):
                    del out[j]
            break
    for i, t in enumerate(out):
        if is_kw(t, 'FOR') and i + 2 < len(out) and is_kw(out[i + 1], 'XML'):
            del out[i:i + 3]
            s = next(k for k, x in enumerate(out) if is_kw(x, 'SELECT'))
            f = next(k for k, x in enumerate(out) if is_kw(x, 'FROM'))
            out[s + 1:f] = [T('grp', f"group_concat(xml_text({text(out[s + 1:f])}), '')", True)]
            break
    if limit is not None:
        out.append(T('word', f'LIMIT {limit}'))
    return out


def rw_statement(toks):
    """Statement-level rules (OUTPUT INSERTED, UPDATE TOP / FROM) after the level rewrite."""
    global ALIASES
    ALIASES = aliases(toks)
    head = toks[0].up()
    top_n = None
    if head == 'UPDATE' and len(toks) > 2 and is_kw(toks[1], 'TOP'):
        j = matching(toks, 2) if toks[2].text == '(' else 2
        top_n = text(toks[2:j + 1])
        toks = [toks[0]] + toks[j + 1:]
    lv = rw_level(toks)
    returning = None
    for i, t in enumerate(lv):
        if is_kw(t, 'OUTPUT'):
            j, returning = i + 1, []
            while j + 2 < len(lv) and is_kw(lv[j], 'INSERTED', 'DELETED') and lv[j + 1].text == '.':
                returning.append(lv[j + 2].text)
                j += 4 if j + 3 < len(lv) and lv[j + 3].text == ',' else 3
            del lv[i:j]
            break
    if head == 'UPDATE':
        lv = rw_update(lv, top_n)
    sql = text(lv)
    if returning:
        sql += ' RETURNING ' + ', '.join(returning)
    return sql


def rw_update(lv, top_n):
    target = lv[1].text
    s = next(k for k, t in enumerate(lv) if is_kw(t, 'SET'))
    # SET t.col = ... -> SET col = ...
    i = s + 1
    out = lv[:s + 1]
    start_of_assign = True
    while i < len(lv):
        t = lv[i]
        if start_of_assign and t.kind == 'word' and i + 2 < len(lv) and lv[i + 1].text == '.' and lv[i + 2].kind == 'word':
            i += 2
            continue
        start_of_assign = t.text == ','
        out.append(t)
        i += 1
    lv = out
    f = next((k for k, t in enumerate(lv) if is_kw(t, 'FROM')), None)
    if f is None and top_n is None:
        return lv
    w = next((k for k, t in enumerate(lv) if is_kw(t, 'WHERE')), len(lv))
    assigns = lv[:f if f is not None else w]
    src = lv[f + 1:w] if f is not None else [T('word', target)]
    cond = lv[w + 1:] if w < len(lv) else []
    alias = target
    for k, t in enumerate(src):
        if t.kind == 'word' and t.text.strip('"').lower() == target.strip('"').lower():
            n = src[k + 1] if k + 1 < len(src) else None
            if is_kw(n, 'AS'):
                n = src[k + 2]
            if n is not None and n.kind == 'word' and n.up() not in ('INNER', 'LEFT', 'RIGHT', 'JOIN', 'WHERE', 'CROSS', 'ON', 'FULL', 'OUTER'):
                alias = n.text
            break
    sub = f'SELECT {alias}.rowid FROM {text(src)}' + (f' WHERE {text(cond)}' if cond else '') + \
          (f' LIMIT {top_n}' if top_n else '')
    return assigns + [T('word', f'WHERE rowid IN ({sub})')]


# ---------------------------------------------------------------- schema and engine

CREATE = re.compile(r'CREATE\s+TABLE\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?\s*\((.*?)\n\s*\)\s*;?', re.S | re.I)
TRIGGER = re.compile(r'CREATE\s+TRIGGER\s+(\w+)\s+ON\s+(\w+)\s+(?:AFTER|FOR)\s+(INSERT|UPDATE|DELETE)\s+AS\s+(.*?)\n\s*GO\b', re.S | re.I)


def schema_to_sqlite(tsql):
    out, columns = [], {}
    tsql = re.sub(r'--[^\n]*', '', tsql)
    for name, body in CREATE.findall(tsql):
        cols, bits = [], []
        for line in split_args(tokenize(body)):
            col = line[0].text.strip('"')
            rest = text(line[1:])
            ident = re.search(r'IDENTITY', rest, re.I)
            tm = re.match(r'\s*(\w+\s*(?:\(\s*\w+\s*(?:,\s*\d+\s*)?\))?)', rest.replace(' ( ', '(').replace(' )', ')').replace(' , ', ','))
            decl, coll = column_type(tm.group(1))
            columns.setdefault(name.lower(), []).append(col)
            if decl.startswith('decimal_'):
                SCALES[(name.lower(), col.lower())] = 2 if 'money' in tm.group(1).lower() else int(decl.split('_')[2])
            if ident:
                cols.append(f'"{col}" INTEGER PRIMARY KEY AUTOINCREMENT')
            else:
                cols.append(f'"{col}" {decl}{coll}')
            if decl == 'bit':
                bits.append(f'"{col}" = CASE lower("{col}") WHEN \'true\' THEN 1 WHEN \'false\' THEN 0 ELSE "{col}" END')
        out.append(f'CREATE TABLE IF NOT EXISTS "{name}" ({", ".join(cols)})')
        # SQL Server stores the strings 'true'/'false' written to a bit column as 1/0
        for event in ('INSERT', 'UPDATE') if bits else ():
            out.append(f'CREATE TRIGGER IF NOT EXISTS "{name}_bit_{event}" AFTER {event} ON "{name}" BEGIN '
                       f'UPDATE "{name}" SET {", ".join(bits)} WHERE rowid = NEW.rowid; END')
    # T-SQL triggers run once a row here: the inserted / deleted tables become that row (NEW / OLD), with the columns
    # the body names (a datetime column would need the DT collation, which plain sqlite3 lacks)
    for name, table, event, body in TRIGGER.findall(tsql):
        row = 'OLD' if event.upper() == 'DELETE' else 'NEW'
        cols = [c for c in columns[table.lower()] if re.search(rf'\b{re.escape(c)}\b', body, re.I)]
        rowset = '(SELECT ' + ', '.join(f'{row}."{c}" AS "{c}"' for c in cols) + ')'
        body = re.sub(r'\b(FROM|JOIN)\s+(inserted|deleted)\b', lambda m: f'{m[1]} {rowset} AS {m[2]}', body, flags=re.I)
        stmts = '; '.join(rw_statement(st) for st in split_batch(normalize(tokenize(body))))
        out.append(f'CREATE TRIGGER IF NOT EXISTS "{name}" AFTER {event.upper()} ON "{table}" BEGIN {stmts}; END')
    return out


class SqlError(Exception):
    def __init__(self, msg, number=50000):
        super().__init__(msg)
        self.number = number


class Database:
    def __init__(self, path, schema_path):
        self.lock = threading.RLock()
        self.con = sqlite3.connect(path, detect_types=sqlite3.PARSE_DECLTYPES, check_same_thread=False,
                                   isolation_level=None)
        c = self.con
        c.create_collation('DT', collate_dt)
        c.create_collation('CI_AI', lambda a, b: cmp(fold(a, True), fold(b, True)))
        c.create_function('tsql_convert', 4, tsql_convert)
        c.create_function('tsql_convert', 3, tsql_convert)
        c.create_function('tsql_convert', 2, tsql_convert)
        c.create_function('tsql_trycast', 2, tsql_trycast)
        c.create_function('isnumeric', 1, isnumeric)
        c.create_function('match', 2, like_ai)
        c.create_function('stuff', 4, stuff)
        c.create_function('xml_text', 1, xml_text)
        c.create_function('serverproperty', 1, serverproperty)
        c.create_function('upper', 1, lambda s: s.upper() if isinstance(s, str) else s)
        c.create_function('lower', 1, lambda s: s.lower() if isinstance(s, str) else s)
        with open(schema_path, encoding='utf-8') as f:
            stmts = schema_to_sqlite(f.read())
        for s in stmts:
            c.execute(s)

    def execute(self, sql, params):
        """Runs a T-SQL batch. Returns a list of (columns, rows, rowcount, curcmd)."""
        with self.lock:
            return self._execute(sql, params)

    def _execute(self, sql, params):
        p = {k.lstrip('@').lower(): bind(v) for k, v in params.items()}
        p['__scope_identity'] = None
        results = []
        try:
            stmts = split_batch(normalize(tokenize(sql)))
        except ValueError as e:
            raise SqlError(str(e), 102)
        for st in stmts:
            head = st[0].up()
            if head == 'DECLARE':
                for part in split_args(st[1:]):
                    if part and part[0].kind == 'param':
                        eq = next((k for k, t in enumerate(part) if t.text == '='), None)
                        p[part[0].text[1:]] = self.scalar(part[eq + 1:], p) if eq else None
                results.append((None, None, -1, 0))
                continue
            if head == 'SET' and len(st) > 2 and st[1].kind == 'param':
                p[st[1].text[1:]] = self.scalar(st[3:], p)
                results.append((None, None, -1, 0))
                continue
            if head == 'SET':  # session options (NOCOUNT, DATEFORMAT, ...)
                results.append((None, None, -1, 0))
                continue
            try:
                q = rw_statement(st)
                cur = self.con.execute(q, {k: v for k, v in p.items() if ':' not in k})
                rows = cur.fetchall() if cur.description else None
            except (sqlite3.Error, ValueError, TypeError, decimal.InvalidOperation, IndexError, StopIteration) as e:
                raise SqlError(sql_message(e), sql_number(e))
            curcmd = {'SELECT': 0xC1, 'INSERT': 0xC3, 'DELETE': 0xC4, 'UPDATE': 0xC5}.get(head, 0xC1)
            if head == 'INSERT':
                p['__scope_identity'] = cur.lastrowid if cur.rowcount > 0 or rows else None
            if cur.description:
                rows = [[typed(v) for v in r] for r in rows]
                results.append(([d[0] for d in cur.description], rows, len(rows), curcmd))
            else:
                results.append((None, None, cur.rowcount, curcmd))
        return results

    def scalar(self, toks, p):
        try:
            r = self.con.execute('SELECT ' + rw_statement([T('word', 'SELECT')] + toks)[7:], p).fetchone()
        except sqlite3.Error as e:
            raise SqlError(sql_message(e), sql_number(e))
        v = typed(r[0]) if r else None
        return v.value if isinstance(v, TV) else v


def bind(v):
    if isinstance(v, bool):
        return int(v)
    if isinstance(v, decimal.Decimal):
        return float(v)
    if isinstance(v, datetime.datetime):
        return dt_text(v)
    return v


def sql_message(e):
    m = str(e)
    t = re.match(r'no such table: (\S+)', m)
    if t:
        return f"Invalid object name '{t.group(1)}'."
    c = re.match(r'no such column: (\S+)', m)
    if c:
        return f"Invalid column name '{c.group(1)}'."
    return m


def sql_number(e):
    m = str(e)
    return 208 if 'no such table' in m else 207 if 'no such column' in m else 102 if 'syntax' in m else 50000
