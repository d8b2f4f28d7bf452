#!/usr/bin/env python3
"""Stand-in for ACT!'s SQL Server, for the table queries (StartTableQuery ... FreeTableQuery).

SQL Server can't run here, so this small TDS responder answers Mono's System.Data.SqlClient:
prelogin (encryption not supported), login, then hands each SQL batch to SQLite and sends the
rows back with every column as NVARCHAR(MAX). A SQLite error comes back as a SQL Server error,
so SqlClient throws a SqlException carrying SQLite's message.

Start:  python3 stubs/SqlServer/tds_server.py PORT SQLITE_FILE
Listens on 127.0.0.1 only, prints "listening on 127.0.0.1:PORT" when ready, one thread per
connection, runs until killed. Connection string: "Data Source=127.0.0.1,PORT;...;Encrypt=false".
"""
import socketserver, sqlite3, struct, sys

PACKET = 4096
COLLATION = b'\x09\x04\xd0\x00\x34'


def utf16(s):
	b = s.encode('utf-16-le')
	return len(b) // 2, b


def bvarchar(s):
	n, b = utf16(s)
	return bytes([n]) + b


def token(kind, body):
	return struct.pack('<BH', kind, len(body)) + body


def done(status=0, count=0, cmd=0):
	return struct.pack('<BHHQ', 0xFD, status, cmd, count)


def error(msg):
	n, b = utf16(msg)
	num = 208 if 'no such table' in msg else 207 if 'no such column' in msg else 102
	return token(0xAA, struct.pack('<iBBH', num, 1, 16, n) + b + bvarchar('sqlite') + bvarchar('') + struct.pack('<i', 1)) + done(2)


def prelogin():  # VERSION 11.0, ENCRYPT_NOT_SUP, INSTOPT ok, MARS off
	opts = [(0, b'\x0b\x00\x0c\x38\x00\x00'), (1, b'\x02'), (2, b'\x00'), (4, b'\x00')]
	head, body = b'', b''
	for tok, val in opts:
		head += struct.pack('>BHH', tok, 5 * len(opts) + 1 + len(body), len(val))
		body += val
	return head + b'\xff' + body


def login():  # LOGINACK TDS 7.4 + ENVCHANGE packet size + DONE
	ack = b'\x01\x74\x00\x00\x04' + bvarchar('Microsoft SQL Server') + b'\x0b\x00\x0c\x38'
	return token(0xAD, ack) + token(0xE3, b'\x04' + bvarchar(str(PACKET)) * 2) + done()


def skip_headers(data):  # drop the ALL_HEADERS block when present
	n = struct.unpack_from('<I', data)[0] if len(data) >= 4 else 0
	return data[n:] if data[2:4] == b'\0\0' and 4 <= n <= len(data) else data


def plp(v):  # one NVARCHAR(MAX) value, NULL kept as PLP NULL
	if v is None:
		return b'\xff' * 8
	b = (('0x' + v.hex().upper()) if isinstance(v, bytes) else str(v)).encode('utf-16-le')
	return struct.pack('<Q', len(b)) + (struct.pack('<I', len(b)) + b if b else b'') + b'\0\0\0\0'


def batch(db, sql):
	try:
		cur = db.execute(sql)
		rows = cur.fetchall()
	except Exception as e:
		return error(str(e))
	if cur.description is None:
		return done(0x10, max(cur.rowcount, 0))
	meta = struct.pack('<BH', 0x81, len(cur.description))
	for col in cur.description:
		meta += struct.pack('<IHBH', 0, 1, 0xE7, 0xFFFF) + COLLATION + bvarchar(col[0])
	return meta + b''.join(b'\xd1' + b''.join(map(plp, row)) for row in rows) + done(0x10, len(rows), 0xC1)


class Handler(socketserver.BaseRequestHandler):
	def recv(self, n):
		data = b''
		while len(data) < n:
			part = self.request.recv(n - len(data))
			if not part:
				raise EOFError
			data += part
		return data

	def message(self):  # one client message, gathered over its packets
		kind, status, data = 0, 0, b''
		while not status & 1:
			kind, status, length = struct.unpack('>BBH4x', self.recv(8))
			data += self.recv(length - 8)
		return kind, data

	def send(self, data):  # as tabular-result packets of at most PACKET bytes
		size = PACKET - 8
		for i in range(0, max(len(data), 1), size):
			part, last = data[i:i + size], i + size >= len(data)
			self.request.sendall(struct.pack('>BBHHBB', 4, int(last), len(part) + 8, 0, (i // size + 1) & 255, 0) + part)

	def handle(self):
		db = sqlite3.connect(self.server.dbfile, isolation_level=None)
		try:
			while True:
				kind, data = self.message()
				if kind == 0x12:
					self.send(prelogin())
				elif kind == 0x10:
					self.send(login())
				elif kind == 1:
					self.send(batch(db, skip_headers(data).decode('utf-16-le', 'replace')))
				elif kind == 6:  # attention: the batch is already answered
					self.send(done(0x20))
				else:
					self.send(error('unsupported TDS request type %d' % kind))
		except (EOFError, OSError):
			pass
		finally:
			db.close()


class Server(socketserver.ThreadingTCPServer):
	daemon_threads = True
	allow_reuse_address = True


if __name__ == '__main__':
	with Server(('127.0.0.1', int(sys.argv[1])), Handler) as srv:
		srv.dbfile = sys.argv[2]
		print('listening on 127.0.0.1:%d' % srv.server_address[1], flush=True)
		try:
			srv.serve_forever()
		except KeyboardInterrupt:
			pass
