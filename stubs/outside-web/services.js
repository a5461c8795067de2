// The services the outside-web stand-in (server.js) answers, by host: only the endpoints the project's code
// calls, with the shapes its classes parse. Lists come from what a test stored with POST /__seed/<service>
// (named in each handler) or from the data files beside this one; what the code posts is kept under a
// service name too, readable with GET /__seed/<service>. A handler returns [status, body, type, headers].
'use strict';
const crypto = require('crypto'), fs = require('fs'), path = require('path');
const data = name => require(`./data/${name}.json`);
const BLANK_PNG = Buffer.from('iVBORw0KGgoAAAANSUhEUgAAAHgAAAAoCAIAAAC6iKlyAAAAS0lEQVR42u3QQREAAAwCIPuX1ha7PSACKSeiQLRoRIsWjWjRiBYtGtGiES1aNKJFI1q0aESLRrRo0YgWjWjRohEtGtGiRSNaNKL/GWhBCwnyJFj8AAAAAElFTkSuQmCC', 'base64');

module.exports = ({ list, tokens, issue, bearer, authed, nextId, hash, when, within, fmt, esc, xml, tag, tags, multipart }) => {
  const unix = s => Math.floor(Date.now() / 1000) + s;
  const oauth = () => [200, { access_token: issue(), token_type: 'Bearer', expires_in: 3600 }];
  const basic = c => /^Basic\s+\S+/i.test(c.headers.authorization || '');
  const plate = s => String(s ?? '').toUpperCase().replace(/[^A-Z0-9]/g, '');
  const page = (items, n, per) => items.slice((n - 1) * per, n * per);
  const consumed = new Map(); // what a feed already handed to a reader
  const unread = (reader, items) => { const s = consumed.get(reader) ?? consumed.set(reader, new WeakSet()).get(reader); return [items.filter(x => !s.has(x)), xs => xs.forEach(x => s.add(x))]; };
  const soap = (ns, body, status = 200) => [status, `<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="${ns}"><soap:Body>${body}</soap:Body></soap:Envelope>`, 'text/xml; charset=utf-8'];
  const SOAP11 = 'http://schemas.xmlsoap.org/soap/envelope/';
  const fuelHeader = (items, key, from, to) => ({ DataPrimeira: items[0]?.[key] ?? null, DataUltima: items.at(-1)?.[key] ?? null, DtInicioFiltro: fmt(when(from)), DtFimFiltro: fmt(when(to, true)), QtdeRegistros: items.length });
  const byDate = key => (a, b) => when(a[key]) - when(b[key]);

  // ---- places (Google, OpenCage, postmon) ----
  const places = data('places');
  const norm = s => String(s ?? '').normalize('NFD').replace(/[\u0300-\u036f]/g, '').toLowerCase().replace(/[^a-z0-9]+/g, ' ').trim();
  const dist = (a1, o1, a2, o2) => { const r = Math.PI / 180, x = Math.sin((a2 - a1) * r / 2) ** 2 + Math.cos(a1 * r) * Math.cos(a2 * r) * Math.sin((o2 - o1) * r / 2) ** 2; return 12742000 * Math.asin(Math.sqrt(x)); };
  const near = (lat, lng) => places.map(p => [dist(lat, lng, p.lat, p.lng), p]).filter(([d]) => d < 2000).sort((a, b) => a[0] - b[0]).map(x => x[1]);
  const search = q => { const t = norm(q), d = String(q).replace(/\D/g, ''); return places.filter(p => t.includes(norm(p.road)) || (d.length >= 8 && d.includes(p.postcode.replace(/\D/g, '')))); };
  const point = s => { const m = /^\s*(-?\d+(?:\.\d+)?)\s*,\s*(-?\d+(?:\.\d+)?)\s*$/.exec(s ?? ''); return m && [+m[1], +m[2]]; };
  const formatted = p => `${p.road}${p.number ? ', ' + p.number : ''} - ${p.suburb}, ${p.city} - ${p.stateCode}, ${p.postcode}, ${p.country}`;
  const pid = p => hash('sha1', `${p.lat ?? p[0]},${p.lng ?? p[1]}`, 'base64url').slice(0, 27);
  const loc = ([lat, lng]) => ({ lat, lng });
  const google = p => ({
    formatted_address: formatted(p), place_id: pid(p), types: ['street_address'],
    address_components: [[p.number, p.number, 'street_number'], [p.road, p.road, 'route'], [p.suburb, p.suburb, 'sublocality', 'political'],
      [p.city, p.city, 'administrative_area_level_2', 'political'], [p.state, p.stateCode, 'administrative_area_level_1', 'political'],
      [p.country, p.countryCode.toUpperCase(), 'country', 'political'], [p.postcode, p.postcode, 'postal_code']]
      .filter(x => x[0]).map(([long_name, short_name, ...types]) => ({ long_name, short_name, types })),
    geometry: { location: { lat: p.lat, lng: p.lng }, location_type: p.number ? 'ROOFTOP' : 'GEOMETRIC_CENTER' },
  });
  const polyline = pts => { // Google's encoded polyline
    let out = '', prev = [0, 0];
    for (const p of pts) p.forEach((v, i) => {
      const e5 = Math.round(v * 1e5); let d = e5 - prev[i]; prev[i] = e5; d = d < 0 ? ~(d << 1) : d << 1;
      for (; d >= 0x20; d >>= 5) out += String.fromCharCode((0x20 | (d & 0x1f)) + 63);
      out += String.fromCharCode(d + 63);
    });
    return out;
  };
  const km = m => m < 1000 ? `${m} m` : `${(m / 1000).toFixed(1).replace('.', ',')} km`;
  const minutes = s => { const hh = Math.floor(s / 3600), mm = Math.max(hh ? 0 : 1, Math.round(s % 3600 / 60)); return (hh ? `${hh} hora${hh > 1 ? 's' : ''} ` : '') + `${mm} minuto${mm === 1 ? '' : 's'}`; };
  function directions(c) { // straight legs between the points, at 50 km/h (15 km/h by bicycle)
    const resolve = s => point(s) || (search(s)[0] && [search(s)[0].lat, search(s)[0].lng]);
    const via = (c.q.get('waypoints') || '').split('|').filter(Boolean).map(s => s.replace(/^via:/, ''));
    const pts = [c.q.get('origin'), ...via, c.q.get('destination')].map(s => s && resolve(s));
    if (pts.some(p => !p)) return { geocoded_waypoints: [], routes: [], status: 'NOT_FOUND' };
    const [mode, kmh] = c.q.get('mode') === 'bicycling' ? ['BICYCLING', 15] : ['DRIVING', 50];
    const addr = p => near(...p)[0] ? formatted(near(...p)[0]) : p.join(',');
    const legs = pts.slice(1).map((e, i) => {
      const s = pts[i], m = Math.round(dist(...s, ...e)), sec = Math.round(m / (kmh / 3.6));
      const distance = { text: km(m), value: m }, duration = { text: minutes(sec), value: sec };
      return { distance, duration, start_address: addr(s), start_location: loc(s), end_address: addr(e), end_location: loc(e),
        steps: [{ distance, duration, html_instructions: `Siga até <b>${esc(addr(e))}</b>`, start_location: loc(s), end_location: loc(e), polyline: { points: polyline([s, e]) }, travel_mode: mode }] };
    });
    const lat = pts.map(p => p[0]), lng = pts.map(p => p[1]);
    return { status: 'OK', geocoded_waypoints: pts.map(p => ({ geocoder_status: 'OK', place_id: pid(p), types: ['street_address'] })),
      routes: [{ bounds: { northeast: { lat: Math.max(...lat), lng: Math.max(...lng) }, southwest: { lat: Math.min(...lat), lng: Math.min(...lng) } },
        copyrights: 'outside-web stand-in', legs, overview_polyline: { points: polyline(pts) }, summary: legs.at(-1).end_address, waypoint_order: via.map((_, i) => i) }] };
  }

  // ---- vehicles (FIPE, DébitoDireto) and registry records (Serpro) ----
  const vehicles = data('vehicles'), registry = data('registry');
  const vehicle = s => vehicles.find(v => [v.licensePlate, v.preMercosurLicensePlate].includes(plate(s)));

  function pdf(lines) { // a one-page PDF with the given lines
    const text = lines.map((l, i) => `BT /F1 11 Tf 50 ${790 - i * 16} Td (${String(l).replace(/[\\()]/g, '\\$&').replace(/[^\x20-\x7e]/g, '?')}) Tj ET`).join('\n');
    const objs = ['<</Type/Catalog/Pages 2 0 R>>', '<</Type/Pages/Kids[3 0 R]/Count 1>>',
      '<</Type/Page/Parent 2 0 R/MediaBox[0 0 595 842]/Resources<</Font<</F1 4 0 R>>>>/Contents 5 0 R>>',
      '<</Type/Font/Subtype/Type1/BaseFont/Helvetica>>', `<</Length ${text.length}>>\nstream\n${text}\nendstream`];
    let out = '%PDF-1.4\n';
    const at = objs.map((o, i) => { const n = out.length; out += `${i + 1} 0 obj\n${o}\nendobj\n`; return n; });
    const x = out.length;
    out += `xref\n0 ${objs.length + 1}\n0000000000 65535 f \n${at.map(n => `${String(n).padStart(10, '0')} 00000 n \n`).join('')}trailer\n<</Size ${objs.length + 1}/Root 1 0 R>>\nstartxref\n${x}\n%%EOF\n`;
    return Buffer.from(out, 'latin1');
  }

  const image = c => { // logos and notification images; a missing one is a blank PNG
    if (c.method !== 'GET') return;
    const f = list('files').find(f => f.url.replace(/^https?:\/\//, '').split('?')[0] === c.host + c.rawPath);
    return f ? [200, Buffer.from(f.base64, 'base64'), f.type || 'image/png'] : [200, BLANK_PNG, 'image/png'];
  };

  // ---- AWS S3 (objects kept in memory; any bucket exists) ----
  const objects = new Map(), uploads = new Map();
  const S3NS = 'http://s3.amazonaws.com/doc/2006-03-01/';
  function unchunk(c) { // aws-chunked bodies (signed or unsigned, with or without trailers)
    if (!/aws-chunked|STREAMING/.test((c.headers['content-encoding'] || '') + (c.headers['x-amz-content-sha256'] || ''))) return c.body;
    const out = [], b = c.body;
    for (let i = 0; ;) {
      const nl = b.indexOf('\r\n', i), n = nl < 0 ? 0 : parseInt(b.toString('latin1', i, nl).split(';')[0], 16);
      if (!n) break;
      out.push(b.subarray(nl + 2, nl + 2 + n));
      i = nl + 4 + n;
    }
    return Buffer.concat(out);
  }
  function s3(c, bucket) {
    let key = decodeURIComponent(c.rawPath.slice(1));
    if (!bucket) [bucket, key] = [key.split('/')[0], key.split('/').slice(1).join('/')];
    const id = `${bucket}/${key}`, q = c.q, rid = crypto.randomBytes(8).toString('hex').toUpperCase(), hdr = { 'x-amz-request-id': rid };
    const err = (status, code, message) => [status, c.method === 'HEAD' ? '' : `<?xml version="1.0" encoding="UTF-8"?><Error><Code>${code}</Code><Message>${message}</Message><Key>${esc(key)}</Key><RequestId>${rid}</RequestId></Error>`, 'application/xml', hdr];
    const result = (root, o) => [200, `<?xml version="1.0" encoding="UTF-8"?><${root} xmlns="${S3NS}">${xml(o)}</${root}>`, 'application/xml', hdr];
    const signed = !!c.headers.authorization || q.has('X-Amz-Signature');
    if (!signed && !['GET', 'HEAD'].includes(c.method)) return err(403, 'AccessDenied', 'Access Denied');
    if (!key) return err(501, 'NotImplemented', 'Bucket operations are not served by the stand-in');
    const upload = uploads.get(q.get('uploadId'));
    if (q.has('uploadId') && upload?.id !== id) return err(404, 'NoSuchUpload', 'The specified upload does not exist.');
    if (c.method === 'POST' && q.has('uploads')) {
      const UploadId = crypto.randomBytes(16).toString('hex');
      uploads.set(UploadId, { id, parts: new Map(), type: c.headers['content-type'], acl: c.headers['x-amz-acl'] });
      return result('InitiateMultipartUploadResult', { Bucket: bucket, Key: key, UploadId });
    }
    if (c.method === 'PUT' && q.has('partNumber')) {
      const d = unchunk(c), etag = hash('md5', d);
      upload.parts.set(+q.get('partNumber'), { d, etag });
      return [200, '', null, { ...hdr, ETag: `"${etag}"` }];
    }
    const store = (d, etag, type, acl) => objects.set(id, { d, etag: `"${etag}"`, type: type || 'application/octet-stream', acl: acl || 'private', at: new Date() });
    if (c.method === 'POST' && q.has('uploadId')) { // complete: the listed parts, in ascending order, with their ETags
      const parts = tags(c.text(), 'Part').map(p => [+tag(p, 'PartNumber'), (tag(p, 'ETag') || '').replace(/"/g, '')]);
      if (!parts.length) return err(400, 'MalformedXML', 'The XML you provided was not well-formed.');
      if (parts.some(([n], i) => i && n <= parts[i - 1][0])) return err(400, 'InvalidPartOrder', 'The list of parts was not in ascending order.');
      if (parts.some(([n, e]) => upload.parts.get(n)?.etag !== e)) return err(400, 'InvalidPart', 'One or more of the specified parts could not be found.');
      const got = parts.map(([n]) => upload.parts.get(n)), etag = hash('md5', Buffer.concat(got.map(p => Buffer.from(p.etag, 'hex')))) + '-' + got.length;
      store(Buffer.concat(got.map(p => p.d)), etag, upload.type, upload.acl);
      uploads.delete(q.get('uploadId'));
      return result('CompleteMultipartUploadResult', { Location: `https://${bucket}.s3.amazonaws.com/${key}`, Bucket: bucket, Key: key, ETag: `"${etag}"` });
    }
    if (c.method === 'DELETE' && q.has('uploadId')) { uploads.delete(q.get('uploadId')); return [204, '', null, hdr]; }
    if (c.method === 'PUT') { const d = unchunk(c); store(d, hash('md5', d), c.headers['content-type'], c.headers['x-amz-acl']); return [200, '', null, { ...hdr, ETag: objects.get(id).etag }]; }
    if (c.method === 'DELETE') { objects.delete(id); return [204, '', null, hdr]; }
    const o = objects.get(id);
    if (!o) return err(404, 'NoSuchKey', 'The specified key does not exist.');
    if (!signed && o.acl !== 'public-read') return err(403, 'AccessDenied', 'Access Denied');
    return [200, o.d, o.type, { ...hdr, ETag: o.etag, 'Last-Modified': o.at.toUTCString(), 'Accept-Ranges': 'bytes' }];
  }

  // ---- AWS Secrets Manager (JSON 1.1 protocol); secrets are stored by a test's own CreateSecret/PutSecretValue or POST /__seed/secrets ----
  function secretsManager(c, region) {
    const op = (c.headers['x-amz-target'] || '').split('.')[1], b = c.json(), T = 'application/x-amz-json-1.1';
    const err = (type, message) => [400, { __type: type, message }, T];
    const find = id => list('secrets').find(s => s.Name === id || s.ARN === id);
    const version = (s, v) => Object.assign(s, { VersionId: crypto.randomUUID(), CreatedDate: Date.now() / 1000, ...v });
    let s = find(b.SecretId ?? b.Name);
    if (s && !s.ARN) version(s, { ARN: `arn:aws:secretsmanager:${region}:000000000000:secret:${s.Name}-${crypto.randomBytes(3).toString('hex')}` });
    if (op === 'CreateSecret') {
      if (s) return err('ResourceExistsException', `The operation failed because the secret ${b.Name} already exists.`);
      list('secrets').push(s = version({ Name: b.Name, SecretString: b.SecretString, SecretBinary: b.SecretBinary }, { ARN: `arn:aws:secretsmanager:${region}:000000000000:secret:${b.Name}-${crypto.randomBytes(3).toString('hex')}` }));
      return [200, { ARN: s.ARN, Name: s.Name, VersionId: s.VersionId }, T];
    }
    if (!s) return err('ResourceNotFoundException', "Secrets Manager can't find the specified secret.");
    if (op === 'PutSecretValue') { version(s, { SecretString: b.SecretString, SecretBinary: b.SecretBinary }); return [200, { ARN: s.ARN, Name: s.Name, VersionId: s.VersionId, VersionStages: ['AWSCURRENT'] }, T]; }
    if (op === 'GetSecretValue') return [200, { ARN: s.ARN, Name: s.Name, VersionId: s.VersionId, SecretString: s.SecretString, SecretBinary: s.SecretBinary, VersionStages: ['AWSCURRENT'], CreatedDate: s.CreatedDate }, T];
    if (op === 'DeleteSecret') { list('secrets').splice(list('secrets').indexOf(s), 1); return [200, { ARN: s.ARN, Name: s.Name, DeletionDate: Date.now() / 1000 }, T]; }
    return err('InvalidAction', `${op} is not served by the stand-in`);
  }

  // ---- the services, by host ----
  const jimiData = (c, svc, wrap, extra = () => true) => {
    const p = { ...Object.fromEntries(c.q), ...c.form() };
    const items = list(svc).filter(x => (x.deviceImei ?? x.imei) === p.deviceImei && within(x.gateTime ?? x.gpsTime, p.startTime, p.endTime) && extra(x, p));
    return [200, { code: 0, msg: 'success', data: wrap ? items.map(x => ({ [wrap]: JSON.stringify(x) })) : items }];
  };
  const zfPage = (c, items) => { // cursor paging: the last page has no next cursor
    const from = +(c.q.get('after') || 0), got = items.slice(from, from + (+c.q.get('limit') || 1000));
    return [200, { items: got, metadata: { pagination: { nextCursor: from + got.length < items.length ? String(from + got.length) : null } } }];
  };
  const zfIds = (c, name) => c.q.getAll(name).flatMap(s => s.split(',')).filter(Boolean);
  const brobotPage = (c, items) => {
    const n = +c.q.get('page') || 1, per = +c.q.get('per_page') || 25, pages = Math.ceil(items.length / per);
    return [200, { status: 'success', data: page(items, n, per), errors: null, meta: { total_count: items.length, count: page(items, n, per).length, total_pages: pages, current_page: n, prev_page: n > 1 ? n - 1 : null, next_page: n < pages ? n + 1 : null, per_page: String(per) } }];
  };
  const cielo = c => {
    const x = c.text().replace(/^mensagem=/, ''), ec = tag(x, 'dados-ec') || '', all = list('cielo-transactions');
    const doc = (root, o) => [200, `<?xml version="1.0" encoding="UTF-8"?><${root} versao="1.2.1" xmlns="http://ecommerce.cbmp.com.br">${xml(o)}</${root}>`, 'application/xml; charset=utf-8'];
    const erro = (codigo, mensagem) => doc('erro', { codigo, mensagem });
    const tx = t => doc('transacao', { tid: t.tid, pan: t.pan, 'dados-pedido': { numero: t.pedido, valor: t.valor }, status: t.status, autorizacao: { codigo: t.status, mensagem: t.mensagem } });
    if (!tag(ec, 'numero') || !tag(ec, 'chave')) return erro(2, 'Credenciais invalidas');
    if (x.includes('<requisicao-transacao')) { // refused unless a test stored the card with POST /__seed/cielo {"card","status","message"}
      const card = tag(tag(x, 'dados-portador') || '', 'numero'), order = tag(x, 'dados-pedido') || '', ok = list('cielo').find(s => s.card === card);
      const t = { tid: crypto.randomBytes(10).toString('hex'), pan: hash('sha1', card, 'base64'), pedido: tag(order, 'numero'), valor: tag(order, 'valor'),
        status: ok ? ok.status ?? 6 : 5, mensagem: ok ? ok.message ?? 'Transacao autorizada' : 'Transacao nao autorizada' };
      all.push(t);
      return tx(t);
    }
    if (x.includes('<requisicao-consulta-chsec')) { const t = all.findLast(t => t.pedido === tag(x, 'numero-pedido')); return t ? tx(t) : erro(3, 'Transacao inexistente'); }
    if (x.includes('<requisicao-cancelamento')) {
      const t = all.find(t => t.tid === tag(x, 'tid'));
      if (!t) return erro(3, 'Transacao inexistente');
      if (![4, 6].includes(+t.status)) return erro(41, 'Status nao permite cancelamento');
      return tx(Object.assign(t, { status: 8, mensagem: 'Transacao cancelada' }));
    }
    return erro(1, 'Mensagem invalida');
  };

  // ---- Google: service-account sign-in, Calendar, Gmail ----
  const ACCOUNTS = path.join(__dirname, '..', '.run', 'service-accounts'); // <client e-mail>.pem, written by stubs/up
  const grants = new Map(); // access token -> { user (the impersonated one, else the account), scopes }
  const gerr = (code, status, message, reason) => [code, { error: { code, message, status, ...(reason && { errors: [{ domain: 'global', reason, message }] }) } }];
  function signIn(c) { // a JWT bearer grant signed with a service account's key
    const f = c.form(), [head, body, sig] = String(f.assertion ?? '').split('.'), bad = d => [400, { error: 'invalid_grant', error_description: d }];
    if (f.grant_type !== 'urn:ietf:params:oauth:grant-type:jwt-bearer') return [400, { error: 'unsupported_grant_type', error_description: `Invalid grant_type: ${f.grant_type ?? ''}` }];
    const part = s => { try { return JSON.parse(Buffer.from(s, 'base64url')); } catch { return {}; } }, [alg, claims] = [part(head).alg, part(body)];
    const pem = path.join(ACCOUNTS, path.basename(String(claims.iss ?? '')) + '.pem');
    if (!claims.iss || !fs.existsSync(pem)) return bad('Invalid grant: account not found');
    if (alg !== 'RS256' || !crypto.verify('RSA-SHA256', Buffer.from(`${head}.${body}`), fs.readFileSync(pem), Buffer.from(sig ?? '', 'base64url'))) return bad('Invalid JWT Signature.');
    if (claims.aud !== 'https://oauth2.googleapis.com/token') return bad('Invalid JWT: Failed audience check.');
    const now = Date.now() / 1000;
    if (!(claims.iat <= now + 300 && claims.exp > now && claims.exp - claims.iat <= 3600)) return bad('Invalid JWT: Token must be a short-lived token (60 minutes) and in a reasonable timeframe. Check your iat and exp values in the JWT claim.');
    if (!claims.scope) return [400, { error: 'invalid_scope', error_description: 'Empty or missing scope not allowed.' }];
    const token = issue();
    grants.set(token, { user: claims.sub ?? claims.iss, scopes: claims.scope.split(' ') });
    return [200, { access_token: token, expires_in: 3599, token_type: 'Bearer' }];
  }
  const grant = (c, ok) => { // [the grant] or [, an error reply]
    const g = grants.get(bearer(c));
    if (!g) return [, gerr(401, 'UNAUTHENTICATED', 'Request had invalid authentication credentials. Expected OAuth 2 access token, login cookie or other valid authentication credential.', 'authError')];
    return g.scopes.some(ok) ? [g] : [, gerr(403, 'PERMISSION_DENIED', 'Request had insufficient authentication scopes.', 'insufficientPermissions')];
  };
  const CAL = 'https://www.googleapis.com/auth/calendar';
  function calendar(c) { // events of any calendar the code names, kept under calendar-events ({ calendarId, ...event })
    const m = /^\/calendar\/v3\/calendars\/([^/]+)\/events(?:\/([^/]+))?$/.exec(c.rawPath);
    if (!m) return;
    const write = c.method !== 'GET', [g, denied] = grant(c, s => write ? [CAL, CAL + '.events'].includes(s) : s.startsWith(CAL));
    if (denied) return denied;
    const calendarId = decodeURIComponent(m[1]), id = m[2] && decodeURIComponent(m[2]), all = list('calendar-events');
    const i = id ? all.findIndex(e => e.calendarId === calendarId && e.id === id) : -1, found = all[i];
    const reply = ({ calendarId, ...e }) => [200, e], notFound = gerr(404, undefined, 'Not Found', 'notFound');
    const times = b => { // start and end: both a date or both a dateTime with its zone
      for (const k of ['start', 'end']) {
        if (!b[k]?.date && !b[k]?.dateTime) return `Missing ${k} time.`;
        if (b[k].dateTime && !b[k].timeZone && !/(Z|[+-]\d\d:\d\d)$/i.test(b[k].dateTime)) return `Missing time zone definition for ${k} time.`;
      }
      if (!b.start.date !== !b.end.date) return 'Start and end times must either both be date or both be dateTime.';
    };
    if (c.method === 'GET' && id) return found ? reply(found) : notFound;
    if (c.method === 'DELETE' && id) return found ? (all.splice(i, 1), [204, '']) : notFound;
    if (!['POST', 'PUT'].includes(c.method) || !id !== (c.method === 'POST')) return;
    const b = c.json(), invalid = times(b), now = new Date().toISOString();
    if (invalid) return gerr(400, undefined, invalid, 'required');
    if (c.method === 'PUT') {
      if (!found) return notFound;
      all[i] = { ...b, calendarId, id, kind: 'calendar#event', etag: `"${nextId()}"`, status: b.status ?? 'confirmed', created: found.created, updated: now, creator: found.creator, organizer: found.organizer, sequence: (found.sequence ?? 0) + 1 };
      return reply(all[i]);
    }
    if (b.id != null && !/^[a-v0-9]{5,1024}$/.test(b.id)) return gerr(400, undefined, 'Invalid resource id value.', 'invalid');
    if (b.id != null && all.some(e => e.calendarId === calendarId && e.id === b.id)) return gerr(409, undefined, 'The requested identifier already exists.', 'duplicate');
    const e = { ...b, calendarId, id: b.id ?? crypto.randomBytes(13).toString('hex'), kind: 'calendar#event', etag: `"${nextId()}"`, status: b.status ?? 'confirmed', created: now, updated: now, creator: { email: g.user }, organizer: { email: calendarId }, sequence: 0 };
    all.push(e);
    return reply(e);
  }
  // Gmail: the inbox of each address is what a test stored under gmail as mail that arrived:
  // { to, from, subject, text, html, attachments: [{ filename, mimeType, contentId, data (base64) }], labelIds, date };
  // the stand-in gives each its id, labels (INBOX, UNREAD) and date when first read.
  const emails = s => (String(s ?? '').match(/[\w.+-]+@[\w-]+(\.[\w-]+)+/g) || []).map(x => x.toLowerCase());
  const b64 = s => Buffer.from(s).toString('base64url');
  const attachmentId = (m, i) => hash('sha256', `${m.id}/${i}`, 'base64url');
  function mailbox(user) {
    const mine = list('gmail').filter(m => emails(m.to).includes(user.toLowerCase()));
    for (const m of mine) { m.id ??= crypto.randomBytes(8).toString('hex'); m.threadId ??= m.id; m.labelIds ??= ['INBOX', 'UNREAD']; m.internalDate ??= String(Date.parse(m.date) || Date.now()); }
    return mine.reverse(); // the newest first
  }
  const searched = (m, q) => String(q ?? '').split(/\s+/).filter(Boolean).every(t => { // label terms (is:unread, in:inbox, label:x)
    const l = t.toLowerCase().replace(/^(is|in|label):/, ''), has = x => m.labelIds.some(y => y.toLowerCase() === x);
    return l === 'read' ? !has('unread') : has(l);
  });
  function payload(m) { // the MIME tree Gmail gives: mixed(alternative(plain, html), attachments), or less as the mail has
    const leaf = (mimeType, data, headers = []) => ({ mimeType, filename: '', headers: [{ name: 'Content-Type', value: `${mimeType}; charset="UTF-8"` }, ...headers], body: { size: Buffer.byteLength(data), data: b64(data) } });
    const multi = (mimeType, parts) => parts.length === 1 ? parts[0] : { mimeType, filename: '', headers: [{ name: 'Content-Type', value: `${mimeType}; boundary="${m.id}"` }], body: { size: 0 }, parts };
    const bodies = [m.text != null && leaf('text/plain', m.text), m.html != null && leaf('text/html', m.html)].filter(Boolean);
    const files = (m.attachments || []).map((a, i) => {
      const cid = a.contentId ?? `f_${m.id}${i}`, size = Buffer.from(a.data ?? '', 'base64').length;
      return { mimeType: a.mimeType, filename: a.filename, body: { attachmentId: attachmentId(m, i), size }, headers: [{ name: 'Content-Type', value: `${a.mimeType}; name="${a.filename}"` },
        { name: 'Content-Disposition', value: `${a.contentId ? 'inline' : 'attachment'}; filename="${a.filename}"` }, { name: 'Content-Transfer-Encoding', value: 'base64' }, { name: 'Content-ID', value: `<${cid}>` }, { name: 'X-Attachment-Id', value: cid }] };
    });
    const top = multi('multipart/mixed', [multi('multipart/alternative', bodies.length ? bodies : [leaf('text/plain', '')]), ...files]);
    const number = (p, id) => { p.partId = id; p.parts?.forEach((x, i) => number(x, id === '' ? String(i) : `${id}.${i}`)); };
    number(top, '');
    top.headers = [{ name: 'Return-Path', value: `<${emails(m.from)[0] ?? ''}>` }, { name: 'Date', value: new Date(+m.internalDate).toUTCString().replace('GMT', '+0000') }, { name: 'From', value: m.from ?? '' },
      { name: 'To', value: m.to }, { name: 'Subject', value: m.subject ?? '' }, { name: 'Message-ID', value: `<${m.id}@mail.example>` }, { name: 'MIME-Version', value: '1.0' }, ...top.headers];
    return top;
  }
  function gmail(c) {
    const m = /^\/gmail\/v1\/users\/([^/]+)\/messages(?:\/([^/]+)(?:\/(modify|attachments\/([^/]+)))?)?$/.exec(c.rawPath);
    if (!m) return;
    const [g, denied] = grant(c, s => s === 'https://mail.google.com/' || s.startsWith('https://www.googleapis.com/auth/gmail.'));
    if (denied) return denied;
    const userId = decodeURIComponent(m[1]);
    if (userId !== 'me' && userId.toLowerCase() !== g.user.toLowerCase()) return gerr(403, 'PERMISSION_DENIED', `Delegation denied for ${g.user}`, 'forbidden');
    const box = mailbox(g.user), id = m[2] && decodeURIComponent(m[2]), msg = id && box.find(x => x.id === id);
    if (!id) {
      if (c.method !== 'GET') return;
      const per = Math.min(+c.q.get('maxResults') || 100, 500), from = +c.q.get('pageToken') || 0;
      const hits = box.filter(x => (c.q.get('includeSpamTrash') === 'true' || !x.labelIds.some(l => ['SPAM', 'TRASH'].includes(l))) && searched(x, c.q.get('q')));
      const got = hits.slice(from, from + per).map(x => ({ id: x.id, threadId: x.threadId }));
      return [200, { ...(got.length && { messages: got }), ...(from + per < hits.length && { nextPageToken: String(from + per) }), resultSizeEstimate: hits.length }];
    }
    if (!msg) return gerr(404, 'NOT_FOUND', 'Requested entity was not found.', 'notFound');
    if (m[3] === 'modify' && c.method === 'POST') {
      const b = c.json();
      msg.labelIds = [...new Set([...msg.labelIds, ...(b.addLabelIds || [])])].filter(l => !(b.removeLabelIds || []).includes(l));
      return [200, { id: msg.id, threadId: msg.threadId, labelIds: msg.labelIds }];
    }
    if (m[4] && c.method === 'GET') {
      const i = (msg.attachments || []).findIndex((_, i) => attachmentId(msg, i) === decodeURIComponent(m[4])), data = Buffer.from(msg.attachments?.[i]?.data ?? '', 'base64');
      return i < 0 ? gerr(400, 'INVALID_ARGUMENT', 'Invalid attachment token', 'invalidArgument') : [200, { size: data.length, data: data.toString('base64url') }];
    }
    if (m[3] || c.method !== 'GET') return;
    const p = payload(msg), snippet = String(msg.text ?? String(msg.html ?? '').replace(/<[^>]*>/g, ' ')).replace(/\s+/g, ' ').trim().slice(0, 200);
    return [200, { id: msg.id, threadId: msg.threadId, labelIds: msg.labelIds, snippet, internalDate: msg.internalDate, sizeEstimate: JSON.stringify(p).length, payload: p }];
  }

  const hosts = {
    'api.platform.brobot.com.br'(c) { // seeds: brobot-fines, brobot-documents (owner_id = fine id, url); companies and vehicles are created by the code
      let m;
      if (c.path === '/oauth/token') return oauth();
      if (!c.headers.token) return [401, { error: 'Unauthorized' }];
      if ((m = /^\/cm-frotas\/documentos\/([^/]+)\/link$/.exec(c.path))) {
        const d = list('brobot-documents').find(x => String(x.id) === m[1]);
        return d ? [200, { status: 'success', data: d.url ?? `https://api.platform.brobot.com.br/cm-frotas/documentos/${d.id}/${d.filename}` }] : [404, { error: 'Not found' }];
      }
      if ((m = /^\/cm-frotas\/multas\/([^/]+)\/documentos$/.exec(c.path))) return brobotPage(c, list('brobot-documents').filter(x => String(x.owner_id) === m[1]));
      if (c.path === '/cm-frotas/multas') return brobotPage(c, list('brobot-fines').filter(x => within(x[c.q.get('q[period_type]') || 'updated_at'], c.q.get('q[start_date]'))));
      if ((m = /^\/api\/v2\/vehicles\/([^/]+)$/.exec(c.path)) && c.method === 'DELETE') {
        const all = list('brobot-vehicles'), i = all.findIndex(v => String(v.id) === m[1]);
        return i < 0 ? [404, { error: 'Not found' }] : [200, { status: 'success', data: all.splice(i, 1)[0] }];
      }
      const [svc, unique] = { '/api/v2/companies': ['brobot-companies', 'cnpj'], '/api/v2/vehicles': ['brobot-vehicles', 'plate'] }[c.path] || [];
      if (svc && c.method === 'GET') return brobotPage(c, list(svc));
      if (svc && c.method === 'POST') {
        const b = c.json();
        if (!b[unique]) return [422, { error: `${unique} can't be blank` }];
        if (list(svc).some(x => x[unique] === b[unique])) return [422, { error: `${unique} has already been taken` }];
        const rec = { id: nextId(), ...b, created_at: new Date().toISOString(), updated_at: new Date().toISOString() };
        list(svc).push(rec);
        return [201, { status: 'success', data: rec }];
      }
    },
    'www.ccovmais.com.br'(c) { // seed: ccovmais (QuanetoMonitoring)
      if (c.path === '/api/auth') return oauth();
      if (c.path !== '/api/monitoringRequest/getAll') return;
      if (!authed(c)) return [401, { message: 'Unauthorized' }];
      const plates = (c.q.get('vehicles') || '').split(';').map(plate).filter(Boolean);
      const from = c.q.get('startDate'), to = c.q.get('endDate');
      return [200, list('ccovmais').filter(x => plates.some(p => plate(x.Plate).includes(p)) && !(when(x.DateTravelStart) > when(to)) && !(when(x.DateTravelEndedOrCanceled) < when(from)))];
    },
    'ecommerce.cielo.com.br': cielo, 'qasecommerce.cielo.com.br': cielo,
    'api.postmon.com.br'(c) { // data/places.json
      const m = /^\/v1\/cep\/(\d+)$/.exec(c.path), p = m && places.find(p => p.postcode.replace(/\D/g, '') === m[1]);
      return p ? [200, { logradouro: p.road, bairro: p.suburb, cidade: p.city, estado: p.stateCode, cep: m[1] }] : [404, ''];
    },
    'www.portalctf.com.br'(c) { // seed: ctf (CtfAbastecimento rows); rows after the pointer, numbers written as pt-BR
      const x = c.text(), from = +tag(x, 'Ponteiro') || 0;
      const rows = list('ctf').filter(r => +r.INDICE > from).sort((a, b) => a.INDICE - b.INDICE).slice(0, +tag(x, 'QtdRegistro') || 10000);
      const inner = `<ABASTECIMENTOS ULTIMO_PONTEIRO="${rows.at(-1)?.INDICE ?? from}">${rows.map(r => `<ABASTECIMENTOSRow>${xml(r, n => String(n).replace('.', ','))}</ABASTECIMENTOSRow>`).join('')}</ABASTECIMENTOS>`;
      return soap('http://www.w3.org/2003/05/soap-envelope', `<RecuperarCopiaResponse xmlns="http://tempuri.org/"><RecuperarCopiaResult>${esc(inner)}</RecuperarCopiaResult></RecuperarCopiaResponse>`);
    },
    'secure.d4sign.com.br'(c) { // documents uploaded by the code, kept under d4sign
      const m = /^\/api\/v1\/documents\/([^/]+)(?:\/(\w+))?$/.exec(c.path) || [], doc = list('d4sign').find(d => d.uuidDoc === m[1]);
      if (m[2] === 'file' && doc) return [200, Buffer.from(doc.content, 'base64'), doc.contentType];
      if (!c.q.get('tokenAPI') || !c.q.get('cryptKey')) return [401, { message: 'tokenAPI and cryptKey are required' }];
      if (m[2] === 'upload') {
        const f = multipart(c).file;
        if (!f?.filename) return [400, { message: 'file is required' }];
        const uuidDoc = crypto.randomUUID();
        list('d4sign').push({ uuidDoc, nameDoc: f.filename, type: '.' + f.filename.split('.').pop(), size: f.data.length, statusId: 2, safe: m[1], signers: [], contentType: f.type, content: f.data.toString('base64') });
        return [200, { message: 'success', uuid: uuidDoc }];
      }
      if (!doc) return [404, m[2] ? { message: 'Document not found' } : []];
      const { content, contentType, signers, safe, ...info } = doc;
      if (!m[2] && c.method === 'GET') return [200, [info]];
      if (m[2] === 'download') return [200, { url: `https://secure.d4sign.com.br/api/v1/documents/${doc.uuidDoc}/file`, name: doc.nameDoc }];
      if (m[2] === 'createlist') {
        const added = (c.json().signers || []).filter(s => s.email).map(s => ({ ...s, key_signer: crypto.randomUUID() }));
        if (!added.length) return [400, { message: 'signers are required' }];
        doc.signers.push(...added);
        return [200, { message: added.map(s => ({ email: s.email, key_signer: s.key_signer })) }];
      }
      if (m[2] === 'sendtosigner') {
        if (!doc.signers.length) return [400, { message: 'The document has no signers' }];
        doc.statusId = 3;
        return [200, { message: 'File sent to successfully signers' }];
      }
    },
    'api.debitodireto.co'(c) { // data/vehicles.json
      if (c.path === '/v1/auth') { // clientHash = ROT13(Base64("id|secret|unixtime|sha1(id|secret)"))
        const b = c.json(), rot13 = s => s.replace(/[a-z]/gi, ch => String.fromCharCode((ch <= 'Z' ? 65 : 97) + (ch.toUpperCase().charCodeAt(0) - 52) % 26));
        const [id, secret, , sha] = Buffer.from(rot13(b.clientHash || ''), 'base64').toString().split('|');
        if (!id || id !== b.clientId || secret !== b.clientSecret || sha !== hash('sha1', `${id}|${secret}`)) return [401, { statusCode: 401, messageCode: 401, message: 'Invalid client hash' }];
        return [200, { accessToken: issue(), expiresIn: '3600', tokenType: 'Bearer' }];
      }
      if (!authed(c)) return [401, { statusCode: 401, messageCode: 401, message: 'Unauthorized' }];
      const v = vehicle(c.q.get('licensePlate'));
      if (!v) return [404, { statusCode: 404, messageCode: 404, message: 'Vehicle not found' }];
      const { debits = [], restrictions = {}, axles, ...base } = v;
      return { '/v3/vehicles': [200, base], '/v1/debits/sync': [200, debits], '/v2/debits/sync': [200, { ...base, restrictions, status: 'OK', debits }] }[c.path];
    },
    'placas.fipeapi.com.br'(c) { // data/vehicles.json
      if (!c.q.get('key')) return [401, { status: 401, message: 'Chave de acesso invalida' }];
      const m = /^\/placas\/(\w+)$/.exec(c.path), v = m && vehicle(m[1]);
      if (!v) return [404, { data: null, status: 404, message: 'Placa nao encontrada' }];
      return [200, { data: { veiculo: { ano: `${v.manufactureYear}/${v.modelYear}`, cor: v.color, chassi: v.chassis, municipio: v.licensePlateCity, uf: v.licensePlateState, combustivel: v.fuel, marca_modelo: v.brandModel, quantidade_de_eixos: v.axles, tipo_de_veiculo: v.vehicleType } }, status: 200, message: 'Placa encontrada com sucesso' }];
    },
    'autenticacao.api.fabrika162.com.br'(c) { // seed: kobana (KobanaBankBilletAccounts); fabrika162-clients ({ token, secretKey }): Key must be the HMAC-SHA256 of the token keyed with its secret
      if (c.path !== '/webhooks-errors') return;
      const client = list('fabrika162-clients').find(x => x.token === c.headers.authorization);
      return client && c.headers.key === crypto.createHmac('sha256', client.secretKey).update(client.token).digest('base64') ? [200, list('kobana')] : [401, { error: 'Unauthorized' }];
    },
    'api.kobana.com.br'(c) { // seed: kobana (KobanaBankBilletAccounts)
      if (c.path === '/v1/bank_billet_accounts') return [200, list('kobana')];
    },
    'api.gasola.net'(c) { // seed: gasola (GasolaData, dataConclusao "dd/MM/yyyy HH:mm")
      if (c.path !== '/v1/integration/report/supply') return;
      if (!c.headers.authorization) return [401, { message: 'Unauthorized' }];
      return [200, list('gasola').filter(x => within(x.dataConclusao, c.q.get('startDate'), c.q.get('endDate')))];
    },
    'ws.farmcoop.example'(c) { // seeds: integrada-<list> (safra, perimetro_imovel (by safra), imovel, ponto_central, ponto_sede, produtor_imovel, produtor_grupo)
      let m;
      if (c.path === '/WS3SAT/ws/usuario/login') return c.form().login ? [200, { auth_token: issue() }] : [401, { erro: 'login obrigatorio' }];
      if (!(m = /^\/WS3SAT\/ws\/(\w+)\/buscar(?:\/(.+))?$/.exec(c.path))) return;
      if (!tokens.has(c.headers.auth_token)) return [401, { erro: 'token invalido' }];
      return [200, list('integrada-' + m[1]).filter(x => !m[2] || String(x.safra) === decodeURIComponent(m[2]))];
    },
    'tracker-instruction-server.example'(c) { // instructions sent by the code, kept under jimi-instructions
      if (c.path !== '/api/device/sendInstruct') return;
      const p = c.form();
      if (!p.deviceImei || !p.cmdContent) return [200, { code: 1, msg: 'deviceImei and cmdContent are required', data: null }];
      list('jimi-instructions').push({ ...p, at: new Date().toISOString() });
      return [200, { code: 0, msg: 'success', data: { _code: '0', _imei: p.deviceImei, _content: '', _msg: 'queued for the device', _serverFlagId: p.serverFlagId } }];
    },
    'jimi-api.example'(c) { // seeds: jimi-alarms (JimiAlarm), jimi-heartbeats, jimi-tracks, jimi-otherpos, jimi-tem; dates "yyyy-MM-dd HH:mm:ss"
      if (c.path === '/api/v2/alarm/getAlarm') return jimiData(c, 'jimi-alarms', 'alarmMsg', (x, p) => !p.alertType || String(x.msg?.alertType) === p.alertType);
      if (c.path === '/api/v2/tracker/trackByTime') return jimiData(c, 'jimi-tracks');
      if (c.path === '/api/v2/tracker/trackOtherPosByTime') return jimiData(c, 'jimi-otherpos', 'otherPosMsg');
      if (c.path === '/api/tem/getTemDetail') return jimiData(c, 'jimi-tem', 'temMsg');
      if (c.path === '/api/v2/device/deviceTrackerHB') {
        const beats = (c.q.get('deviceImeis') || '').split(',').map(i => list('jimi-heartbeats').filter(x => x.deviceImei === i).sort(byDate('gateTime')).at(-1)).filter(Boolean);
        return [200, { code: 0, msg: 'success', data: beats }];
      }
    },
    'api.fieldclimate.com'(c) { // seed: metos-stations
      if (/^(\/v\d)?\/user\/stations$/.test(c.path)) return [200, list('metos-stations')];
    },
    'auth.nstech.com.br'(c) { if (c.path === '/realms/zeus/protocol/openid-connect/token') return oauth(); },
    'zeus.nstech.com.br'(c) { // positions sent by the code, kept under nstech-positions
      if (c.path !== '/api/integra/v1/positions') return;
      if (!authed(c)) return [401, { title: 'Unauthorized', status: 401 }];
      const d = c.json().data;
      if (!Array.isArray(d) || d.some(p => !p.device_id || p.latitude == null || p.longitude == null || !p.date))
        return [400, { title: 'One or more validation errors occurred.', status: 400, errors: { data: ['device_id, date, latitude and longitude are required'] } }];
      list('nstech-positions').push(...d);
      return [200, { received: d.length }];
    },
    'api.onfly.com.br'(c) { // seeds: onfly-employees, onfly-expenses (date "yyyy-MM-dd")
      if (c.path === '/oauth/token') return oauth();
      if (!authed(c)) return [401, { message: 'Unauthenticated.' }];
      const per = +c.q.get('perPage') || 20, n = +c.q.get('page') || 1;
      if (c.path === '/employees') return [200, { data: list('onfly-employees').slice(0, per) }];
      if (c.path !== '/expense/expenditure') return;
      const all = list('onfly-expenses').filter(x => within(x.date, c.q.get('startOccurrenceDate'), c.q.get('endOccurrenceDate'))).sort((a, b) => b.id - a.id), got = page(all, n, per);
      return [200, { data: got, meta: { pagination: { total: all.length, count: got.length, perPage: per, currentPage: n, totalPages: Math.ceil(all.length / per) } } }];
    },
    'api2.ploomes.com'(c) { // seed: ploomes-contacts (Contact, LastUpdateDate)
      if (c.path !== '/Contacts') return;
      if (!c.headers['user-key']) return [401, { error: 'User-Key is required' }];
      const since = /LastUpdateDate\s+ge\s+(\S+)/.exec(c.q.get('$filter') || '')?.[1], sel = (c.q.get('$select') || '').split(',').filter(Boolean);
      const skip = +c.q.get('$skip') || 0, got = list('ploomes-contacts').filter(x => within(x.LastUpdateDate, since)).slice(skip, skip + (+c.q.get('$top') || 100));
      return [200, { '@odata.context': 'https://api2.ploomes.com/$metadata#Contacts', value: got.map(x => sel.length ? Object.fromEntries(sel.filter(k => k in x).map(k => [k, x[k]])) : x) }];
    },
    'prd-redefrota-apim.azure-api.net'(c) { // seed: redefrota (RedeFrotaExpense; optional codTransportadora)
      if (c.path !== '/inteligencia/FormatoGestranTransacao') return;
      if (!c.headers['ocp-apim-subscription-key']) return [401, { statusCode: 401, message: 'Access denied due to missing subscription key.' }];
      const b = c.json();
      return [200, list('redefrota').filter(x => (x.codTransportadora == null || +x.codTransportadora === +b.codTransportadora) && within(x.dataTransacao, b.dataInicio, b.dataFim))];
    },
    'sasintegra.sascar.com.br'(c) { // seeds: sascar-positions, sascar-events (element names of the SOAP reply; optional idVeiculo)
      const x = c.text(), veh = tag(x, 'idVeiculo');
      const reply = (op, items) => soap(SOAP11, `<ns2:${op}Response xmlns:ns2="http://webservice.web.integracao.sascar.com.br/">${items.map(i => `<return>${xml(i)}</return>`).join('')}</ns2:${op}Response>`);
      const ofVehicle = svc => list(svc).filter(p => (p.idVeiculo == null || String(p.idVeiculo) === veh) && within(p.dataPosicao, tag(x, 'dataInicio'), tag(x, 'dataFinal')));
      if (x.includes('obterPacotePosicoesMotoristaComPlaca')) { // a packet of the positions this user has not received yet
        const [fresh, mark] = unread('sascar:' + tag(x, 'usuario'), list('sascar-positions')), got = fresh.slice(0, +tag(x, 'quantidade') || fresh.length);
        mark(got);
        return reply('obterPacotePosicoesMotoristaComPlaca', got);
      }
      if (x.includes('obterPacotePosicaoMotoristaHistorico')) return reply('obterPacotePosicaoMotoristaHistorico', ofVehicle('sascar-positions'));
      if (x.includes('obterEventoTelemetriaIntegracao')) return reply('obterEventoTelemetriaIntegracao', ofVehicle('sascar-events').filter(e => tags(x, 'idEventoList').includes(String(e.idEvento))));
      return soap(SOAP11, `<soap:Fault><faultcode>soap:Client</faultcode><faultstring>Operacao desconhecida</faultstring></soap:Fault>`, 500);
    },
    'auth.api.eu1.scalar.zf.com'(c) { if (c.path === '/v1/integrators/token') return [200, { accessToken: issue(), expiresIn: unix(3600) }]; },
    'alarms.api.eu1.scalar.zf.com'(c) { // seed: zf-alarms (AlarmItem)
      if (c.path !== '/v1/alarms') return;
      if (!authed(c)) return [403, { message: 'Forbidden' }];
      const ids = zfIds(c, 'assetIds');
      return zfPage(c, list('zf-alarms').filter(a => within(a.createdOn, c.q.get('createdSince')) && (!ids.length || ids.includes(a.assetId))));
    },
    'sensor.api.eu1.scalar.zf.com'(c) { // seed: zf-sensors (SensorItem); the feed hands each item once per subscription
      if (!authed(c)) return [403, { message: 'Forbidden' }];
      if (c.path === '/v1/sensors/feed') {
        const [fresh, mark] = unread('zf:' + c.q.get('subscriptionId'), list('zf-sensors')), got = fresh.slice(0, +c.q.get('limit') || 1000);
        mark(got);
        return [200, { items: got, metadata: { pagination: { nextCursor: got.length < fresh.length ? crypto.randomUUID() : null } } }];
      }
      if (c.path !== '/v1/sensors/history') return;
      const assets = zfIds(c, 'assetIds'), sensors = zfIds(c, 'sensorIds');
      return zfPage(c, list('zf-sensors').filter(s => (!assets.length || assets.includes(s.assetId)) && (!sensors.length || sensors.includes(s.sensorId)) && within(s.registeredOn, c.q.get('registeredOnStart'), c.q.get('registeredOnEnd'))));
    },
    'ws.sempararempresas.com.br'(c) { // seed: semparar (ListaUtilizacaoFrota elements: IdOperacao, TipoUtilizacao, ValorOperacao, DataOperacao, ...; optional IdCliente, TipoTransacao)
      const x = c.text(), W = 'xmlns="https://ws.rodocred.com.br/"';
      if (x.includes('<AutenticarClienteRequest'))
        return soap(SOAP11, `<AutenticarClienteResponse ${W}>${xml({ RetornoMensagem: { StatusRetorno: 'SUCESSO', IdentificacaoIntegracao: { IdCliente: tag(x, 'IdCliente'), TokenAutenticacao: issue(), VersaoServico: '1' } } })}</AutenticarClienteResponse>`);
      if (!x.includes('<ConsultarUtilizacaoFrotaRequest')) return;
      if (!tokens.has(tag(x, 'TokenAutenticacao')))
        return soap(SOAP11, `<ConsultarUtilizacaoFrotaResponse ${W}><RetornoMensagem><StatusRetorno>FALHA<Excecao><CodigoExcecao>GENEXC002</CodigoExcecao></Excecao></StatusRetorno></RetornoMensagem></ConsultarUtilizacaoFrotaResponse>`);
      const items = list('semparar').filter(u => within(u.DataOperacao, tag(x, 'DataInicio'), tag(x, 'DataFim')) && ['IdCliente', 'TipoUtilizacao', 'TipoTransacao'].every(k => u[k] == null || String(u[k]) === tag(x, k)));
      return soap(SOAP11, `<ConsultarUtilizacaoFrotaResponse ${W}>${xml({ RetornoMensagem: { StatusRetorno: 'SUCESSO' }, ListaUtilizacaoFrota: items })}</ConsultarUtilizacaoFrotaResponse>`);
    },
    'gateway.apiserpro.serpro.gov.br'(c) { // data/registry.json
      let m;
      if (c.path === '/token') return basic(c) ? [200, { scope: 'default', token_type: 'Bearer', expires_in: 3600, access_token: issue() }] : [401, { error: 'invalid_client' }];
      if (!(m = /^\/consulta-(cnpj|cpf)-df\/(?:v2\/basica|v1\/cpf)\/(\d+)$/.exec(c.path))) return;
      if (!authed(c)) return [401, ''];
      const r = registry[m[1]][m[2]];
      return r ? [200, r] : [404, ''];
    },
    'api.simpliroute.com'(c) { // seeds: simpliroute-drivers, simpliroute-vehicles
      if (!/^Token\s+\S+/.test(c.headers.authorization || '')) return [401, { detail: 'Invalid token.' }];
      const svc = { '/v1/accounts/drivers': 'simpliroute-drivers', '/v1/routes/vehicles': 'simpliroute-vehicles' }[c.path];
      if (svc) return [200, list(svc)];
    },
    'kscl0n19h4.execute-api.us-west-2.amazonaws.com'(c) { // positions sent by the code, kept under simpliroute-positions
      if (c.path !== '/app/track' || c.method !== 'PUT') return;
      if (!/^ApiKey\s+\S+/.test(c.headers.authorization || '')) return [401, { message: 'Unauthorized' }];
      const got = [].concat(c.json());
      if (!got.length || got.some(p => !p.vehicleId || p.latitude == null || p.longitude == null)) return [400, { message: 'vehicleId, latitude and longitude are required' }];
      list('simpliroute-positions').push(...got);
      return [200, { message: 'ok' }];
    },
    'srv1.ticketlog.com.br'(c) { // seed: ticketlog (TicketLogTransactionData; optional codigoCliente)
      if (c.path !== '/ticketlog-servicos/ebs/transacoes/search') return;
      if (!basic(c)) return [401, ''];
      const b = c.json(), from = b.dataTransacaoInicial, to = b.dataTransacaoFinal;
      const items = list('ticketlog').filter(t => (t.codigoCliente == null || String(t.codigoCliente) === String(b.codigoCliente)) && within(t.DataTransacao, from, to)).sort(byDate('DataTransacao'));
      return [200, { Cabecalho: fuelHeader(items, 'DataTransacao', from, to), Transacoes: items }];
    },
    'coc.transvale.com.br'(c) { // seeds: transvale-devices (TransvaleData, by cavalo), transvale-expenses (TransvaleExpenseRecord)
      if (c.path === '/api/auth') return [200, { access_token: issue(), token_type: 'bearer', expires_in: unix(3600) }];
      if (c.path === '/api/TruckSet') {
        if (!authed(c)) return [401, { code: 401, cause: 'UNAUTHORIZED', message: 'Token invalido' }];
        const d = list('transvale-devices').find(d => plate(d.cavalo) === plate(c.q.get('plate')));
        return d ? [200, d] : [404, { code: 404, cause: 'NOT_FOUND', message: 'Conjunto nao encontrado' }];
      }
      if (c.path !== '/coc/checklist/FindExpenseFleet') return;
      const records = list('transvale-expenses').filter(r => within(r.co_data_emissao, c.q.get('startDate'), c.q.get('endDate')) && (!c.q.get('nr_placa') || plate(r.co_placa) === plate(c.q.get('nr_placa'))));
      return [200, { total: records.length, records }];
    },
    'api.truckpag.com.br'(c) { // seed: truckpag (TruckPagTransactionData)
      if (c.path === '/auth') return basic(c) ? [200, { token: issue(), expires: unix(3600) }] : [401, { message: 'Unauthorized' }];
      if (c.path !== '/Transacoes/TORVEREN') return;
      if (!authed(c)) return [401, { message: 'Unauthorized' }];
      const items = list('truckpag').filter(t => within(t.DataTransacao, c.q.get('dtini'))).sort(byDate('DataTransacao'));
      return [200, { Cabecalho: fuelHeader(items, 'DataTransacao', c.q.get('dtini'), fmt(Date.now())), Transacoes: items }];
    },
    'api.prd.truckpag.com.br'(c) { // seed: truckpag-networks (TruckPagAccreditedNetworksData)
      if (c.path !== '/api/integracao-parceiros/lista-rede-credenciada') return;
      return c.headers.authorization ? [200, { data: list('truckpag-networks') }] : [401, { message: 'Unauthorized' }];
    },
    'api.prd.truckpagbank.com.br'(c) { // seeds: truckpagbank-collaborators, truckpagbank-transactions (optional conta)
      let m;
      if (c.path === '/integrador/auth/login') return basic(c) && c.headers['x-truckpag-2fa'] ? [200, { token: issue(), expires: unix(3600) }] : [401, { message: 'Unauthorized' }];
      if (!authed(c)) return [401, { message: 'Unauthorized' }];
      if (c.path === '/integrador/colaborador/listar') return [200, { data: list('truckpagbank-collaborators') }];
      if (!(m = /^\/integrador\/extratos\/conta\/([^/]+)$/.exec(c.path))) return;
      const b = c.json();
      return [200, { data: list('truckpagbank-transactions').filter(t => (t.conta == null || String(t.conta) === m[1]) && within(t.data, b.data_inicial, b.data_final)) }];
    },
    'kissapi.valecard.com.br'(c) { // seed: valecard (ValeCardTransactionData; optional contratoCliente)
      if (c.path !== '/core/services/frotaCliente/buscartransacoesfrota') return;
      if (!basic(c)) return [401, ''];
      const b = c.json();
      return [200, list('valecard').filter(t => (t.contratoCliente == null || String(t.contratoCliente) === String(b.contratoCliente)) && within(t.data, b.dataInicial, b.dataFinal))];
    },
    'command.denox.com.br'(c) { // driver libraries sent by the code, kept under denox
      if (c.path !== '/msg/max_pb/add_driver_library' || c.method !== 'POST') return;
      let b;
      try { b = JSON.parse(c.text()); } catch (e) { return [400, { message: `invalid JSON: ${e.message}` }]; }
      if (!Array.isArray(b.userList)) return [400, { message: 'userList is required' }];
      const id = String(nextId());
      list('denox').push({ id, ...b });
      return [200, { id }];
    },
    'maps.googleapis.com'(c) { // data/places.json
      if (c.path === '/maps/api/directions/json') return [200, directions(c)];
      if (c.path !== '/maps/api/geocode/json') return;
      const ll = c.q.get('latlng'), found = ll != null ? point(ll) && near(...point(ll)) : search(c.q.get('address') || '');
      return [200, found ? { results: found.map(google), status: found.length ? 'OK' : 'ZERO_RESULTS' } : { results: [], status: 'INVALID_REQUEST' }];
    },
    'api.opencagedata.com'(c) { // data/places.json
      if (c.path !== '/geocode/v1/json') return;
      if (!c.q.get('key')) return [401, { status: { code: 401, message: 'invalid API key' }, results: [], total_results: 0 }];
      const ll = point(c.q.get('q')), found = ll ? near(...ll).slice(0, 1) : search(c.q.get('q') || '').slice(0, +c.q.get('limit') || 10);
      const results = found.map(p => ({
        formatted: formatted(p), confidence: p.number ? 10 : 7, geometry: { lat: p.lat, lng: p.lng },
        components: { _type: p.number ? 'building' : 'road', house_number: p.number, road: p.road, road_reference: p.roadRef, road_type: p.roadType, suburb: p.suburb, city: p.city, state: p.state, state_code: p.stateCode, country: p.country, country_code: p.countryCode, postcode: p.postcode },
        ...(c.q.get('roadinfo') === '1' && { annotations: { roadinfo: { drive_on: 'right', road: p.road, road_type: p.roadType, maxspeed: p.maxspeed, surface: 'paved' } } }),
      }));
      return [200, { results, status: { code: 200, message: 'OK' }, total_results: results.length }];
    },
    'cdn.labels.example': image, 'cloud.tracking.example': image, 'cloud.telemetry.example': image,
    'api.pdfshift.io'(c) { // conversions asked by the code, kept under pdfshift
      if (!['/v2/convert', '/v3/convert/pdf'].includes(c.path)) return;
      if (!basic(c)) return [401, { success: false, error: 'No API key was given' }];
      const b = c.json();
      if (!b.source) return [400, { success: false, error: 'source is required' }];
      list('pdfshift').push({ ...b, at: new Date().toISOString() });
      return [200, pdf(['Converted by the outside-web stand-in', `source: ${b.source}`, `zoom: ${b.zoom ?? ''}  format: ${b.format ?? ''}`]), 'application/pdf'];
    },
    'oauth2.googleapis.com'(c) { if (c.path === '/token') return signIn(c); },
    'www.googleapis.com': calendar,
    'gmail.googleapis.com': gmail,
    'fcm.googleapis.com'(c) { // messages sent by the code, kept under fcm
      const m = /^\/v1\/projects\/([^/]+)\/messages:send$/.exec(c.path);
      if (!m) return;
      if (!authed(c)) return gerr(401, 'UNAUTHENTICATED', 'Request had invalid authentication credentials.');
      const b = c.json(), msg = b.message;
      if (!msg || !(msg.token || msg.topic || msg.condition)) return gerr(400, 'INVALID_ARGUMENT', 'Recipient of the message is not set.');
      const name = `projects/${m[1]}/messages/${nextId()}`;
      if (!b.validate_only) list('fcm').push({ name, ...msg });
      return [200, { name }];
    },
    'messaging.eseye.com'(c) { // SMS sent by the code, kept under eseye
      const f = c.form();
      if (c.path === '/mtstatusapi/index/post') {
        const s = list('eseye').find(s => s.message_id === f.message_id);
        return [200, s ? `<response><message><message_id>${esc(s.message_id)}</message_id><status>${s.status}</status></message></response>` : '<response><error>message not found</error></response>', 'text/xml'];
      }
      if (c.path !== '/' || c.method !== 'POST') return;
      if (!f.destination || !f.text) return [400, '<response><error>destination and text are required</error></response>', 'text/xml'];
      list('eseye').push({ message_id: f.message_id, destination: f.destination, text: f.text, status: 'SENT', at: new Date().toISOString() });
      return [200, `<response><status>OK</status><message_id>${esc(f.message_id ?? '')}</message_id></response>`, 'text/xml'];
    },
  };

  return host => {
    host = String(host || '').toLowerCase();
    if (hosts[host]) return hosts[host];
    const b = /^(?:(.+)\.)?s3(?:[.-][a-z0-9-]+)*\.amazonaws\.com$/.exec(host);
    if (b) return c => s3(c, b[1]);
    const sm = /^secretsmanager\.([a-z0-9-]+)\.amazonaws\.com$/.exec(host);
    if (sm) return c => secretsManager(c, sm[1]);
  };
};
