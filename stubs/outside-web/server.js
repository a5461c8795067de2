// Stand-in for the outside web services (fuel cards, partner telematics, look-ups, payments, maps, logo CDN,
// PDF service, AWS S3 and Secrets Manager, Google's service-account sign-in, Firebase messaging, Google
// Calendar and Gmail, ESEYE SMS, Denox), for the tests and the example on this machine, which reach no
// outside host. It is an HTTP proxy on 127.0.0.1:3128: the .NET code keeps its hard-coded https addresses
// and reaches this proxy through HTTPS_PROXY/HTTP_PROXY. For the hosts of services.js it answers CONNECT
// itself, with a certificate for the host signed by the local CA of
// stubs/up (made with openssl on demand, kept in stubs/.run/web-certs), and answers plain-HTTP requests too;
// any other host is tunnelled through unchanged.
// State lives in memory. A test stores what a partner holds, and reads what the code sent, at
//   POST|GET|DELETE http://127.0.0.1:3128/__seed/<service>   (POST: a JSON array or object, appended)
// Started by stubs/outside-web/start (from stubs/up).
'use strict';
const http = require('http'), tls = require('tls'), net = require('net'), fs = require('fs'), path = require('path'),
  crypto = require('crypto'), { execFileSync } = require('child_process');

const PORT = 3128, RUN = path.join(__dirname, '..', '.run'), CERTS = path.join(RUN, 'web-certs');

// ---- helpers shared with services.js ----
const db = {};
const list = name => (db[name] ??= []);
const tokens = new Set();
const issue = () => { const t = crypto.randomBytes(16).toString('hex'); tokens.add(t); return t; };
const bearer = c => (/^Bearer\s+(\S+)/i.exec(c.headers.authorization || '') || [])[1];
const authed = c => tokens.has(bearer(c));
let seq = 1000;
const nextId = () => ++seq;
const hash = (alg, data, enc = 'hex') => crypto.createHash(alg).update(data).digest(enc);

// Wall-clock milliseconds of a date as the services write it (ISO, "yyyy-MM-dd HH:mm:ss", "dd/MM/yyyy HH:mm",
// "yyyyMMdd"); zone suffixes are ignored, so dates compare as written. A date without a time, used as an
// upper bound, covers its whole day.
function when(v, endOfDay) {
  const s = String(v ?? '').trim();
  let m = /^(\d{4})-(\d\d)-(\d\d)(?:[T ](\d\d):(\d\d)(?::(\d\d))?)?/.exec(s) || /^(\d{4})(\d\d)(\d\d)$/.exec(s);
  const b = /^(\d\d)\/(\d\d)\/(\d{4})(?: (\d\d):(\d\d)(?::(\d\d))?)?/.exec(s);
  if (!m && b) m = [b[0], b[3], b[2], b[1], b[4], b[5], b[6]];
  if (!m) return NaN;
  const t = Date.UTC(+m[1], m[2] - 1, +m[3], +(m[4] || 0), +(m[5] || 0), +(m[6] || 0));
  return endOfDay && m[4] === undefined ? t + 86399999 : t;
}
const within = (v, from, to) => { const t = when(v); return !isNaN(t) && !(t < when(from)) && !(t > when(to, true)); };
const fmt = ms => isNaN(ms) ? null : new Date(ms).toISOString().slice(0, 19).replace('T', ' ');

const esc = s => String(s).replace(/[<>&"']/g, ch => ({ '<': '&lt;', '>': '&gt;', '&': '&amp;', '"': '&quot;', "'": '&apos;' })[ch]);
const unesc = s => s.replace(/&(lt|gt|amp|quot|apos);/g, (_, e) => ({ lt: '<', gt: '>', amp: '&', quot: '"', apos: "'" })[e]);
// JSON -> XML elements: arrays repeat the element, objects nest; num formats numbers.
const xml = (o, num = String) => Object.entries(o).map(([k, v]) => v == null ? '' : Array.isArray(v)
  ? v.map(x => xml({ [k]: x }, num)).join('') : typeof v === 'object' ? `<${k}>${xml(v, num)}</${k}>`
  : `<${k}>${esc(typeof v === 'number' ? num(v) : v)}</${k}>`).join('');
const tags = (s, name) => [...String(s).matchAll(new RegExp(`<(?:[\\w-]+:)?${name}(?:\\s[^>]*)?>([\\s\\S]*?)</(?:[\\w-]+:)?${name}>`, 'g'))].map(m => unesc(m[1]));
const tag = (s, name) => tags(s, name)[0];

function multipart(c) {
  const b = /boundary="?([^";]+)"?/.exec(c.headers['content-type'] || ''), out = {};
  for (const part of b ? c.body.toString('latin1').split('--' + b[1]).slice(1, -1) : []) {
    const i = part.indexOf('\r\n\r\n'), head = part.slice(0, i), data = Buffer.from(part.slice(i + 4, -2), 'latin1');
    const name = /\bname="?([^";\r\n]+)"?/.exec(head)?.[1], filename = /\bfilename="?([^";\r\n]+)"?/.exec(head)?.[1];
    out[name] = filename ? { filename, type: /content-type:\s*(\S+)/i.exec(head)?.[1], data } : data.toString();
  }
  return out;
}

const h = { db, list, tokens, issue, bearer, authed, nextId, hash, when, within, fmt, esc, xml, tag, tags, multipart };
const service = require('./services')(h);

// ---- HTTP plumbing ----
const readBody = req => new Promise(ok => { const parts = []; req.on('data', d => parts.push(d)); req.on('end', () => ok(Buffer.concat(parts))); });

function send(res, status, body = '', type, headers = {}) {
  if (typeof body === 'object' && body !== null && !Buffer.isBuffer(body)) { body = JSON.stringify(body); type ??= 'application/json; charset=utf-8'; }
  const buf = Buffer.isBuffer(body) ? body : Buffer.from(String(body ?? ''));
  res.writeHead(status, { 'Content-Type': type || 'text/plain; charset=utf-8', 'Content-Length': buf.length, ...headers });
  res.end(buf);
}

async function handle(req, res, host) {
  const body = await readBody(req), u = new URL(/^https?:\/\//i.test(req.url) ? req.url : `http://${host}${req.url}`);
  const c = {
    host, method: req.method, headers: req.headers, q: u.searchParams, body, rawPath: u.pathname,
    path: u.pathname.replace(/\/{2,}/g, '/').replace(/(.)\/$/, '$1'),
    text: () => body.toString(),
    json: () => { try { const v = JSON.parse(body.toString() || '{}'); return (typeof v === 'string' ? JSON.parse(v) : v) ?? {}; } catch { return {}; } },
    form: () => Object.fromEntries(new URLSearchParams(body.toString())),
  };
  let out;
  try { out = await service(host)(c); } catch (e) { out = [500, { error: e.message }]; }
  out ??= [404, { error: `not served by the stand-in: ${req.method} ${u.pathname}` }];
  send(res, ...out);
  console.log(`${new Date().toISOString()} ${req.method} ${host}${u.pathname} -> ${out[0]}`);
}

async function control(req, res) {
  const body = await readBody(req), m = /^\/__seed\/([\w.-]+)\/?$/.exec(new URL(req.url, 'http://x').pathname);
  if (!m) return send(res, 404, { error: 'use /__seed/<service>' });
  if (req.method === 'GET') return send(res, 200, list(m[1]));
  if (req.method === 'DELETE') { db[m[1]] = []; return send(res, 200, { count: 0 }); }
  let v;
  try { v = JSON.parse(body.toString()); } catch { return send(res, 400, { error: 'a JSON array or object is expected' }); }
  list(m[1]).push(...[].concat(v));
  send(res, 200, { count: list(m[1]).length });
}

const contexts = {};
function context(host) { // certificate for host (SAN DNS:host), signed by the local CA, cached on disk
  if (contexts[host]) return contexts[host];
  fs.mkdirSync(CERTS, { recursive: true });
  const key = path.join(CERTS, 'leaf.key'), crt = path.join(CERTS, host + '.pem');
  if (!fs.existsSync(key)) execFileSync('openssl', ['genrsa', '-out', key, '2048'], { stdio: 'ignore' });
  if (!fs.existsSync(crt)) {
    const ext = path.join(CERTS, host + '.ext');
    fs.writeFileSync(ext, `subjectAltName=DNS:${host}\nextendedKeyUsage=serverAuth\nbasicConstraints=critical,CA:FALSE\n`);
    const csr = execFileSync('openssl', ['req', '-new', '-key', key, '-subj', `/CN=${host}`]);
    execFileSync('openssl', ['x509', '-req', '-CA', path.join(RUN, 'ca.pem'), '-CAkey', path.join(RUN, 'ca.key'), '-days', '825',
      '-set_serial', '0x' + crypto.randomBytes(8).toString('hex'), '-extfile', ext, '-out', crt], { input: csr, stdio: ['pipe', 'ignore', 'ignore'] });
    fs.unlinkSync(ext);
  }
  return (contexts[host] = tls.createSecureContext({ key: fs.readFileSync(key), cert: fs.readFileSync(crt) }));
}

const inner = http.createServer((req, res) => handle(req, res, req.socket.standinHost));
const proxy = http.createServer((req, res) => {
  let u = null;
  try { u = new URL(req.url); } catch { /* origin form: a call to the stand-in itself */ }
  if (!u || (['127.0.0.1', 'localhost'].includes(u.hostname) && +(u.port || 80) === PORT)) return control(req, res);
  if (service(u.hostname)) return handle(req, res, u.hostname);
  const up = http.request({ host: u.hostname, port: u.port || 80, method: req.method, path: u.pathname + u.search, headers: req.headers },
    r => { res.writeHead(r.statusCode, r.headers); r.pipe(res); });
  up.on('error', e => send(res, 502, `outside-web stand-in: ${e.message}`));
  req.pipe(up);
});
proxy.on('connect', (req, sock, head) => {
  const [host, port] = req.url.split(':');
  sock.on('error', () => {});
  if (!service(host)) {
    const up = net.connect(+port || 443, host, () => { sock.write('HTTP/1.1 200 Connection Established\r\n\r\n'); up.write(head); up.pipe(sock); sock.pipe(up); });
    return up.on('error', () => sock.end('HTTP/1.1 502 Bad Gateway\r\n\r\n'));
  }
  let ctx;
  try { ctx = context(host); } catch (e) { return sock.end(`HTTP/1.1 500 Certificate Error\r\n\r\n${e.message}`); }
  sock.write('HTTP/1.1 200 Connection Established\r\n\r\n');
  if (head.length) sock.unshift(head);
  const t = new tls.TLSSocket(sock, { isServer: true, secureContext: ctx, ALPNProtocols: ['http/1.1'] });
  t.standinHost = host;
  t.on('error', () => {});
  inner.emit('connection', t);
});
proxy.listen(PORT, '127.0.0.1', () => console.log(`outside-web stand-in listening on 127.0.0.1:${PORT}`));
