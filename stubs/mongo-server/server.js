// MongoDB stand-in for local tests and the example: a small in-memory server that speaks the MongoDB wire
// protocol (OP_MSG, plus OP_QUERY for the first hello) over TLS on 127.0.0.1:27017, as the primary of a
// one-member replica set "rs0"; the same data without TLS on 127.0.0.1:27018 (for connections the library
// opens without TLS, as its Jimi connection). It answers only the commands the library's driver sends; the npm package
// mingo evaluates filters, projections, update operators and aggregation pipelines. Not a real MongoDB.
'use strict';
const tls = require('tls'), net = require('net'), fs = require('fs'), path = require('path'), vm = require('vm');
const { serialize, deserialize, calculateObjectSize, Binary, ObjectId, Long, Int32, Double, Decimal128, Timestamp } = require('bson');
const mingo = require('mingo');
const { cloneDeep, isEqual, resolve, setValue } = require('mingo/util');

// mingo compares objects of other classes by their toString(): give Binary (UUIDs, bytes) a lossless one.
const binaryToString = Binary.prototype.toString;
Binary.prototype.toString = function (encoding = 'hex') { return binaryToString.call(this, encoding); };

const PORT = 27017, RS = 'rs0', ME = `127.0.0.1:${PORT}`, run = path.join(__dirname, '..', '.run');
const fail = (code, msg, codeName = 'Error') => Object.assign(new Error(msg), { code, codeName });
const isDoc = (v) => v !== null && typeof v === 'object' && (Array.isArray(v) || v.constructor?.name === 'Object');
const sub = (p, k) => k.split('.').filter((s) => s && s[0] !== '$' && !/^\d+$/.test(s)).reduce((a, s) => (a ? a + '.' + s : s), p);

// Numbers are kept as plain JS numbers so that mingo compares and computes with them; each collection
// remembers the BSON type written under each field path (Int32/Long/Double/Decimal128) to give it back.
function plain(v, types, p = '') {
  switch (v?._bsontype) {
    case 'Int32': case 'Double': types?.set(p, v._bsontype); return v.value;
    case 'Long': if (!Number.isSafeInteger(v.toNumber())) return v; types?.set(p, 'Long'); return v.toNumber();
    case 'Decimal128': { const n = Number(v.toString()); if (!Number.isFinite(n)) return v; types?.set(p, 'Decimal128'); return n; }
  }
  if (Array.isArray(v)) return v.map((x) => plain(x, types, p));
  if (!isDoc(v)) return v;
  const o = {};
  for (const k of Object.keys(v)) o[k] = plain(v[k], types, types && sub(p, k));
  return o;
}
function typed(v, types, p = '') {
  if (typeof v === 'number') {
    const t = types?.get(p);
    if (t === 'Decimal128') return Decimal128.fromString(String(v));
    if (t !== 'Double' && Number.isSafeInteger(v)) return t === 'Long' || v !== (v | 0) ? Long.fromNumber(v) : new Int32(v);
    return new Double(v);
  }
  if (Array.isArray(v)) return v.map((x) => typed(x, types, p));
  if (!isDoc(v)) return v;
  const o = {};
  for (const k of Object.keys(v)) o[k] = typed(v[k], types, types && sub(p, k));
  return o;
}

// Data: database name -> collection name -> { ns, docs, indexes, types }.
const dbs = new Map();
function coll(db, name, create) {
  if (!dbs.has(db)) { if (!create) return null; dbs.set(db, new Map()); }
  const d = dbs.get(db);
  if (!d.has(name) && create) d.set(name, { ns: `${db}.${name}`, docs: [], types: new Map(), indexes: [{ v: 2, key: { _id: 1 }, name: '_id_' }] });
  return d.get(name) ?? null;
}
const splitNs = (ns) => [ns.slice(0, ns.indexOf('.')), ns.slice(ns.indexOf('.') + 1)];
// $geoWithin with $center (flat) or $centerSphere (radians) around legacy coordinate pairs, [x, y] or an embedded
// document whose first two fields are x and y; an array of pairs matches when any pair lies within.
const pair = (v) => (Array.isArray(v) ? v : Object.values(v ?? {})).slice(0, 2).map(Number);
const rad = (d) => (d * Math.PI) / 180;
const within = ([x, y], [[cx, cy], r], sphere) => sphere
  ? 2 * Math.asin(Math.sqrt(Math.sin(rad(y - cy) / 2) ** 2 + Math.cos(rad(cy)) * Math.cos(rad(y)) * Math.sin(rad(x - cx) / 2) ** 2)) <= r
  : Math.hypot(x - cx, y - cy) <= r;
const geo = mingo.Context.init().addQueryOps({
  $geoWithin: (selector, value) => (o) => {
    const v = resolve(o, selector), c = value.$centerSphere ?? value.$center;
    const pts = Array.isArray(v) && typeof v[0] === 'object' ? v : v == null ? [] : [v];
    return pts.some((p) => within(pair(p), c, !!value.$centerSphere));
  },
});
// MongoDB's $sum in $project/$addFields takes one numeric operand as that number (a non-number as 0), and sums an
// array operand or a list of operands; mingo's asks for an array. In $group (a list of documents) mingo's own.
const { evalExpr } = require('mingo/core');
const { $sum: sumOf } = require('mingo/operators/accumulator');
const sumOps = mingo.Context.init().addExpressionOps({
  $sum: (o, e, opts) => Array.isArray(o) ? sumOf(o, e, opts)
    : [evalExpr(o, e, opts)].flat().reduce((s, x) => typeof x === 'number' ? s + x : s, 0),
});
// $where given as JavaScript text (BSON Code or a string, an expression or a function) becomes the function that
// mingo calls with the document as this.
const js = (v) => String(v.code ?? v);
const where = (q) => !isDoc(q) ? q : Array.isArray(q) ? q.map(where) : Object.fromEntries(Object.entries(q).map(([k, v]) => [k,
  k === '$where' && typeof v !== 'function' ? vm.runInNewContext(`(function () { return ${/^\s*function\b/.test(js(v)) ? `(${js(v)}).call(this)` : `(${js(v)})`}; })`) : where(v)]));
function query(docs, q, sort) {
  const cur = mingo.find(docs, where(q ?? {}), undefined, { context: geo });
  return (sort && Object.keys(sort).length ? cur.sort(sort) : cur).all();
}
function project(d, proj, q) { // mingo's projection, in the stored document's field order
  if (!proj || !Object.keys(proj).length) return d;
  const p = mingo.find([d], q ?? {}, proj).all()[0] ?? mingo.find([d], {}, proj).all()[0];
  return Object.fromEntries([...Object.keys(d).filter((k) => k in p), ...Object.keys(p).filter((k) => !(k in d))].map((k) => [k, p[k]]));
}
// Stores d (in place of old), refusing a duplicate key in a unique index; each unique index keeps a map
// key -> document, built when first needed.
const KEYS = Symbol('keys');
function keyOf(ix, d) {
  const v = Object.keys(ix.key).map((k) => resolve(d, k) ?? null);
  return ix.sparse && v.every((x) => x === null) ? null : JSON.stringify(v);
}
function keysOf(c, ix) {
  if (!ix[KEYS]) {
    const m = new Map();
    for (const d of c.docs) {
      const k = keyOf(ix, d);
      if (k !== null && m.has(k)) throw fail(11000, `E11000 duplicate key error collection: ${c.ns} index: ${ix.name} dup key: ${k}`, 'DuplicateKey');
      if (k !== null) m.set(k, d);
    }
    ix[KEYS] = m;
  }
  return ix[KEYS];
}
const unique = (c) => c.indexes.filter((ix) => ix.unique || ix.name === '_id_');
function put(c, d, old) {
  for (const ix of unique(c)) {
    const k = keyOf(ix, d), o = k !== null && keysOf(c, ix).get(k);
    if (o && o !== old) throw fail(11000, `E11000 duplicate key error collection: ${c.ns} index: ${ix.name} dup key: ${k}`, 'DuplicateKey');
  }
  if (old) unkey(c, old);
  for (const ix of unique(c)) if (keyOf(ix, d) !== null) ix[KEYS].set(keyOf(ix, d), d);
  if (old) c.docs[c.docs.indexOf(old)] = d;
  else c.docs.push(d);
}
function unkey(c, d) {
  for (const ix of c.indexes) if (ix[KEYS]?.get(keyOf(ix, d)) === d) ix[KEYS].delete(keyOf(ix, d));
}

// Cursors: firstBatch/nextBatch in batches of batchSize, at most ~8 MB each.
let lastCursor = 0;
const cursors = new Map();
function take(c, n) {
  const out = [];
  for (let size = 0; out.length < n && c.pos < c.docs.length; c.pos++) {
    const d = typed(c.docs[c.pos], c.types);
    if ((size += calculateObjectSize(d)) > 8e6 && out.length) break;
    out.push(d);
  }
  return out;
}
function cursorReply(ns, docs, batchSize, types, single) {
  const c = { ns, docs, types, pos: 0 }, firstBatch = take(c, batchSize ?? 101);
  const id = c.pos < docs.length && !single ? ++lastCursor : 0;
  if (id) cursors.set(id, c);
  return { cursor: { firstBatch, id: Long.fromNumber(id), ns }, ok: 1 };
}

// Change streams: every write appends an event; stream cursors read the events after their position.
const events = [];
let waiters = [];
const token = (seq) => ({ _data: seq.toString(16).padStart(16, '0') });
function emit(db, name, ev) {
  const seq = events.length + 1;
  events.push({ db, coll: name, doc: { _id: token(seq), ...ev, clusterTime: new Timestamp({ t: Math.floor(Date.now() / 1000), i: seq }), wallTime: new Date(), ns: { db, coll: name } } });
  waiters.forEach((f) => f());
  waiters = [];
}
function streamBatch(c, n) {
  const out = [];
  for (; c.pos <= events.length && out.length < n; c.pos++) {
    const e = events[c.pos - 1];
    if ((c.db && e.db !== c.db) || (c.coll && e.coll !== c.coll)) continue;
    let d = { ...e.doc };
    if (c.full === 'updateLookup' && d.operationType === 'update') {
      const x = coll(e.db, e.coll)?.docs.find((y) => isEqual(y._id, d.documentKey._id));
      d.fullDocument = x ? typed(x, coll(e.db, e.coll).types) : null;
    }
    out.push(...mingo.aggregate([d], c.pipeline));
  }
  return out;
}
async function streamMore(c, cmd, id) {
  const end = Date.now() + (cmd.maxTimeMS ?? 1000);
  let batch = streamBatch(c, cmd.batchSize || Infinity);
  while (!batch.length && Date.now() < end) {
    await new Promise((r) => { const t = setTimeout(r, end - Date.now()); waiters.push(() => { clearTimeout(t); r(); }); });
    batch = streamBatch(c, cmd.batchSize || Infinity);
  }
  return { cursor: { nextBatch: batch, postBatchResumeToken: token(c.pos - 1), id: Long.fromNumber(id), ns: c.ns }, ok: 1 };
}

// Applies update u (operators, replacement or pipeline) to the first document matching q (all with multi);
// with upsert, inserts one when none matches.
function modify(c, db, name, q, u, o) {
  const repl = !Array.isArray(u) && !Object.keys(u).some((k) => k[0] === '$');
  const { $setOnInsert, ...ops } = repl || Array.isArray(u) ? {} : u;
  const apply = (ds, cond, m) => {
    if (!Array.isArray(m) && !Object.keys(m).length) return ds;
    // MongoDB lets $set write _id when the value stays the same (a proxy setting every field): mingo does not.
    if (m.$set && '_id' in m.$set && ds.every((d) => isEqual(d._id, m.$set._id))) { const { _id, ...set } = m.$set, { $set, ...rest } = m; m = Object.keys(set).length ? { ...rest, $set: set } : rest; if (!Object.keys(m).length) return ds; }
    // As MongoDB, an "a.$[]" or "a.$[x]" update fails on a document whose a is missing or no array (mingo skips it).
    for (const k of Array.isArray(m) ? [] : Object.values(m).flatMap(Object.keys)) {
      const a = k.includes('.$[') && k.slice(0, k.indexOf('.$[')), bad = a && ds.find((d) => !Array.isArray(resolve(d, a)));
      if (bad) throw fail(2, resolve(bad, a) === undefined ? `The path '${a}' must exist in the document in order to apply array updates.` : `Cannot apply array updates to non-array element ${a}: ${resolve(bad, a)}`, 'BadValue');
    }
    try { mingo.updateMany(ds, cond, m, { arrayFilters: o.arrayFilters }); }
    catch (e) {
      // mingo refuses several fields under one array path ("Terms.$.A" with "Terms.$.B"), which MongoDB
      // allows: apply such an update one field at a time.
      if (Array.isArray(m) || !/would create a conflict/.test(e.message)) throw e;
      for (const [op, fields] of Object.entries(m))
        for (const [k, v] of Object.entries(fields)) mingo.updateMany(ds, cond, { [op]: { [k]: v } }, { arrayFilters: o.arrayFilters });
    }
    return ds;
  };
  let hits = query(c.docs, q, o.sort);
  if (!o.multi) hits = hits.slice(0, 1);
  const r = { n: hits.length, nModified: 0, before: hits[0], after: hits[0] };
  if (!hits.length && o.upsert) {
    let d = seed(q, {});
    d = repl ? { ...(d._id !== undefined && { _id: d._id }), ...u }
      : apply([d], {}, Array.isArray(u) ? u : { ...ops, ...($setOnInsert && { $set: { ...ops.$set, ...$setOnInsert } }) })[0];
    if (d._id === undefined) d = { _id: new ObjectId(), ...d };
    put(c, d);
    emit(db, name, { operationType: 'insert', fullDocument: typed(d, c.types), documentKey: { _id: d._id } });
    return { ...r, n: 1, upserted: d._id, after: d };
  }
  const news = repl ? hits.map((old) => ({ _id: old._id, ...u })) : apply(hits.map((x) => cloneDeep(x)), q, Array.isArray(u) ? u : ops);
  for (const [i, old] of hits.entries()) {
    const d = news[i];
    if (isEqual(old, d)) continue;
    put(c, d, old);
    r.after = d;
    r.nModified++;
    const updatedFields = Object.fromEntries(Object.keys(d).filter((k) => !isEqual(d[k], old[k])).map((k) => [k, d[k]]));
    emit(db, name, { operationType: repl ? 'replace' : 'update', documentKey: { _id: d._id }, ...(repl ? { fullDocument: typed(d, c.types) }
      : { updateDescription: { updatedFields: typed(updatedFields, c.types), removedFields: Object.keys(old).filter((k) => !(k in d)), truncatedArrays: [] } }) });
  }
  return r;
}
function seed(q, d) { // the equality fields of an upsert's filter
  for (const [k, v] of Object.entries(q ?? {})) {
    if (k === '$and') v.forEach((x) => seed(x, d));
    else if (k[0] !== '$') {
      const op = isDoc(v) && !Array.isArray(v) && Object.keys(v).some((x) => x[0] === '$');
      if (!op || '$eq' in v) setValue(d, k, op ? v.$eq : v);
    }
  }
  return d;
}
function remove(c, db, name, d) {
  unkey(c, d);
  c.docs.splice(c.docs.indexOf(d), 1);
  emit(db, name, { operationType: 'delete', documentKey: { _id: d._id } });
}

let connections = 0, me = ME; // me: the address of the port the current request came in on
const hello = () => ({
  helloOk: true, ismaster: true, isWritablePrimary: true, secondary: false, setName: RS, setVersion: 1, hosts: [me], primary: me, me,
  electionId: new ObjectId('7fffffff0000000000000001'), maxBsonObjectSize: 16777216, maxMessageSizeBytes: 48000000, maxWriteBatchSize: 100000,
  localTime: new Date(), logicalSessionTimeoutMinutes: 30, connectionId: ++connections, minWireVersion: 0, maxWireVersion: 21, readOnly: false, ok: 1,
});
const handlers = {
  hello, ismaster: hello,
  ping: () => ({ ok: 1 }),
  endsessions: () => ({ ok: 1 }),
  buildinfo: () => ({ version: '7.0.0', versionArray: [7, 0, 0, 0], gitVersion: 'stand-in', bits: 64, maxBsonObjectSize: 16777216, ok: 1 }),
  insert(cmd, db, raw) {
    const c = coll(db, cmd.insert, true), writeErrors = [];
    let n = 0;
    raw.documents.forEach((rd, index) => {
      if (writeErrors.length && cmd.ordered !== false) return;
      let d = plain(rd, c.types);
      if (d._id === undefined) d = { _id: new ObjectId(), ...d };
      try { put(c, d); } catch (e) { return writeErrors.push({ index, code: e.code, errmsg: e.message }); }
      n++;
      emit(db, cmd.insert, { operationType: 'insert', fullDocument: typed(d, c.types), documentKey: { _id: d._id } });
    });
    return { n, ...(writeErrors.length && { writeErrors }), ok: 1 };
  },
  update(cmd, db, raw) {
    const c = coll(db, cmd.update, true), upserted = [], writeErrors = [];
    let n = 0, nModified = 0;
    cmd.updates.forEach((s, index) => {
      if (writeErrors.length && cmd.ordered !== false) return;
      plain(raw.updates[index].u, c.types);
      try {
        const r = modify(c, db, cmd.update, s.q, s.u, s);
        n += r.n;
        nModified += r.nModified;
        if (r.upserted !== undefined) upserted.push({ index, _id: r.upserted });
      } catch (e) { writeErrors.push({ index, code: e.code ?? 2, errmsg: e.message }); }
    });
    return { n, nModified, ...(upserted.length && { upserted }), ...(writeErrors.length && { writeErrors }), ok: 1 };
  },
  delete(cmd, db) {
    const c = coll(db, cmd.delete);
    let n = 0;
    for (const s of c ? cmd.deletes : []) {
      for (const d of query(c.docs, s.q).slice(0, s.limit ? 1 : undefined)) { remove(c, db, cmd.delete, d); n++; }
    }
    return { n, ok: 1 };
  },
  findandmodify(cmd, db, raw) {
    const name = cmd.findAndModify ?? cmd.findandmodify, c = coll(db, name, true);
    if (cmd.remove) {
      const d = query(c.docs, cmd.query, cmd.sort)[0];
      if (d) remove(c, db, name, d);
      return { lastErrorObject: { n: d ? 1 : 0 }, value: d ? typed(project(d, cmd.fields), c.types) : null, ok: 1 };
    }
    plain(raw.update, c.types);
    const r = modify(c, db, name, cmd.query, cmd.update, { upsert: cmd.upsert, arrayFilters: cmd.arrayFilters, sort: cmd.sort });
    const v = cmd.new ? r.after : r.upserted === undefined && r.before;
    return { lastErrorObject: { n: r.n, updatedExisting: !!r.before, ...(r.upserted !== undefined && { upserted: r.upserted }) }, value: v ? typed(project(v, cmd.fields), c.types) : null, ok: 1 };
  },
  find(cmd, db) {
    const c = coll(db, cmd.find);
    let docs = query(c?.docs ?? [], cmd.filter, cmd.sort).slice(cmd.skip ?? 0);
    if (cmd.limit) docs = docs.slice(0, Math.abs(cmd.limit));
    if (cmd.projection) docs = docs.map((d) => project(d, cmd.projection, cmd.filter));
    return cursorReply(`${db}.${cmd.find}`, docs, cmd.batchSize, c?.types, cmd.singleBatch || cmd.limit < 0);
  },
  getmore(cmd) {
    const id = cmd.getMore, c = cursors.get(id);
    if (!c) throw fail(43, `cursor id ${id} not found`, 'CursorNotFound');
    if (c.stream) return streamMore(c, cmd, id);
    const nextBatch = take(c, cmd.batchSize || Infinity);
    if (c.pos >= c.docs.length) cursors.delete(id);
    return { cursor: { nextBatch, id: Long.fromNumber(cursors.has(id) ? id : 0), ns: c.ns }, ok: 1 };
  },
  killcursors(cmd) {
    const ids = cmd.cursors.map(Number);
    return { cursorsKilled: ids.filter((id) => cursors.delete(id)).map((id) => Long.fromNumber(id)), cursorsNotFound: [], cursorsAlive: [], cursorsUnknown: [], ok: 1 };
  },
  aggregate(cmd, db) {
    const name = cmd.aggregate, p = cmd.pipeline, cs = p[0]?.$changeStream;
    const ns = typeof name === 'string' ? `${db}.${name}` : `${db}.$cmd.aggregate`;
    if (cs) {
      const t = cs.resumeAfter ?? cs.startAfter, c = {
        stream: true, ns, pipeline: p.slice(1), full: cs.fullDocument, db: cs.allChangesForCluster ? null : db,
        coll: typeof name === 'string' ? name : null, pos: t ? parseInt(t._data, 16) + 1 : events.length + 1,
      };
      cursors.set(++lastCursor, c);
      const firstBatch = streamBatch(c, cmd.cursor?.batchSize ?? 101);
      return { cursor: { firstBatch, postBatchResumeToken: token(c.pos - 1), id: Long.fromNumber(lastCursor), ns }, ok: 1 };
    }
    const c = typeof name === 'string' ? coll(db, name) : null;
    const docs = mingo.aggregate(c?.docs ?? [], p, { processingMode: 1 /* CLONE_INPUT */, context: sumOps, collectionResolver: (n) => coll(db, n)?.docs ?? [] });
    return cursorReply(ns, docs, cmd.cursor?.batchSize, c?.types);
  },
  count(cmd, db) {
    const docs = query(coll(db, cmd.count)?.docs ?? [], cmd.query).slice(cmd.skip ?? 0);
    return { n: cmd.limit ? Math.min(docs.length, Math.abs(cmd.limit)) : docs.length, ok: 1 };
  },
  distinct(cmd, db) {
    const c = coll(db, cmd.distinct), values = [];
    for (const d of query(c?.docs ?? [], cmd.query)) {
      for (const v of [].concat(resolve(d, cmd.key) ?? [])) if (!values.some((x) => isEqual(x, v))) values.push(v);
    }
    return { values: typed(values, c?.types, sub('', cmd.key)), ok: 1 };
  },
  createindexes(cmd, db) {
    const existed = !!coll(db, cmd.createIndexes), c = coll(db, cmd.createIndexes, true), before = c.indexes.length;
    for (const ix of cmd.indexes) {
      if (c.indexes.some((x) => x.name === ix.name)) continue;
      const x = { v: 2, ...ix };
      if (x.unique) keysOf(c, x);
      c.indexes.push(x);
    }
    return { createdCollectionAutomatically: !existed, numIndexesBefore: before, numIndexesAfter: c.indexes.length, ok: 1 };
  },
  listindexes(cmd, db) {
    const c = coll(db, cmd.listIndexes);
    if (!c) throw fail(26, `ns does not exist: ${db}.${cmd.listIndexes}`, 'NamespaceNotFound');
    return cursorReply(c.ns, c.indexes, cmd.cursor?.batchSize);
  },
  dropindexes(cmd, db) {
    const c = coll(db, cmd.dropIndexes), ix = cmd.index, was = c?.indexes.length;
    if (!c) throw fail(26, `ns not found ${db}.${cmd.dropIndexes}`, 'NamespaceNotFound');
    const drop = (x) => x.name !== '_id_' && (ix === '*' || [].concat(ix).includes(x.name) || (isDoc(ix) && isEqual(ix, x.key)));
    if (ix !== '*' && !c.indexes.some(drop)) throw fail(27, `index not found with name [${JSON.stringify(ix)}]`, 'IndexNotFound');
    c.indexes = c.indexes.filter((x) => !drop(x));
    return { nIndexesWas: was, ok: 1 };
  },
  listcollections(cmd, db) {
    const all = [...(dbs.get(db)?.keys() ?? [])].map((name) => ({ name, type: 'collection', options: {}, info: { readOnly: false }, idIndex: { v: 2, key: { _id: 1 }, name: '_id_' } }));
    return cursorReply(`${db}.$cmd.listCollections`, query(all, cmd.filter), cmd.cursor?.batchSize);
  },
  create(cmd, db) {
    if (coll(db, cmd.create)) throw fail(48, `Collection ${db}.${cmd.create} already exists.`, 'NamespaceExists');
    coll(db, cmd.create, true);
    return { ok: 1 };
  },
  drop(cmd, db) {
    const had = dbs.get(db)?.delete(cmd.drop);
    return { ...(had && { ns: `${db}.${cmd.drop}`, nIndexesWas: 1 }), ok: 1 };
  },
  dropdatabase(cmd, db) { dbs.delete(db); return { dropped: db, ok: 1 }; },
  renamecollection(cmd) {
    const [sdb, sname] = splitNs(cmd.renameCollection), [tdb, tname] = splitNs(cmd.to), c = coll(sdb, sname);
    if (!c) throw fail(26, 'source namespace does not exist', 'NamespaceNotFound');
    if (coll(tdb, tname) && !cmd.dropTarget) throw fail(48, 'target namespace exists', 'NamespaceExists');
    dbs.get(sdb).delete(sname);
    coll(tdb, tname, true);
    dbs.get(tdb).set(tname, Object.assign(c, { ns: cmd.to }));
    return { ok: 1 };
  },
  mapreduce(cmd, db) { // map/reduce/finalize are JavaScript source, run here in a vm context
    const c = coll(db, cmd.mapReduce ?? cmd.mapreduce), groups = new Map(), out = cmd.out;
    const key = (k) => (k instanceof Date ? 'D' + +k : (k?._bsontype ?? typeof k) + JSON.stringify(k));
    const ctx = vm.createContext({ ...cmd.scope, emit: (k, v) => (groups.get(key(k)) ?? groups.set(key(k), [k, []]).get(key(k)))[1].push(v) });
    const fn = (f) => f && vm.runInContext('(' + String(f.code ?? f).trim().replace(/;+$/, '') + ')', ctx);
    const [map, reduce, finalize] = [fn(cmd.map), fn(cmd.reduce), fn(cmd.finalize)];
    let docs = query(c?.docs ?? [], cmd.query, cmd.sort);
    if (cmd.limit) docs = docs.slice(0, cmd.limit);
    docs.forEach((d) => map.call(cloneDeep(d)));
    let results = [...groups.values()].map(([k, vs]) => {
      const v = vs.length > 1 ? reduce(k, vs) : vs[0];
      return { _id: k, value: finalize ? finalize(k, v) : v };
    });
    results = typed(plain(query(results, {}, { _id: 1 })));
    if (out === 'inline' || out?.inline) return { results, ok: 1 };
    const name = typeof out === 'string' ? out : out.replace ?? out.merge ?? out.reduce, t = coll(out.db ?? db, name, true);
    t.docs = plain(results, t.types);
    t.indexes.forEach((ix) => delete ix[KEYS]);
    return { result: out.db ? { db: out.db, collection: name } : name, ok: 1 };
  },
};

async function runCommand(raw, db) {
  const name = Object.keys(raw)[0], h = handlers[name.toLowerCase()];
  try {
    if (!h) {
      console.error('unknown command', name);
      throw fail(59, `no such command: '${name}'`, 'CommandNotFound');
    }
    return await h(plain(raw), raw.$db ?? db, raw);
  } catch (e) {
    if (e.code === undefined) console.error(e);
    return { ok: 0, errmsg: e.message, code: e.code ?? 2, codeName: e.codeName ?? 'BadValue' };
  }
}

function send(sock, responseTo, opCode, payload) {
  const header = Buffer.alloc(16);
  header.writeInt32LE(16 + payload.length, 0);
  header.writeInt32LE(responseTo, 8);
  header.writeInt32LE(opCode, 12);
  sock.write(Buffer.concat([header, payload]));
}
async function onMessage(sock, msg) {
  me = `127.0.0.1:${sock.localPort}`;
  const requestId = msg.readInt32LE(4), opCode = msg.readInt32LE(12), opts = { promoteValues: false };
  if (opCode === 2004) { // OP_QUERY: only the driver's first hello/isMaster on admin.$cmd
    const nameEnd = msg.indexOf(0, 20), raw = deserialize(msg.subarray(nameEnd + 9), opts);
    const reply = serialize(await runCommand(raw.$query ?? raw, msg.toString('utf8', 20, nameEnd).split('.')[0]));
    const head = Buffer.alloc(20);
    head.writeInt32LE(1, 16); // responseFlags 0, cursorID 0, startingFrom 0, numberReturned 1
    return send(sock, requestId, 1, Buffer.concat([head, reply]));
  }
  if (opCode !== 2013) return sock.destroy();
  const flags = msg.readUInt32LE(16), end = msg.length - (flags & 1 ? 4 : 0), seqs = {};
  let body;
  for (let p = 20; p < end;) {
    const kind = msg[p++], size = msg.readInt32LE(p);
    if (kind === 0) body = deserialize(msg.subarray(p, p + size), opts);
    else {
      const idEnd = msg.indexOf(0, p + 4), docs = (seqs[msg.toString('utf8', p + 4, idEnd)] = []);
      for (let q = idEnd + 1; q < p + size; q += msg.readInt32LE(q)) docs.push(deserialize(msg.subarray(q, q + msg.readInt32LE(q)), opts));
    }
    p += size;
  }
  const reply = await runCommand(Object.assign(body, seqs));
  if (flags & 2) return; // moreToCome: unacknowledged write
  send(sock, requestId, 2013, Buffer.concat([Buffer.alloc(5), serialize(reply)]));
}

function serve(sock) {
  let chunks = [], size = 0, chain = Promise.resolve();
  sock.on('error', () => {});
  sock.on('data', (d) => {
    chunks.push(d);
    size += d.length;
    while (size >= 4) {
      if (chunks[0].length < 4) chunks = [Buffer.concat(chunks)];
      const len = chunks[0].readInt32LE(0);
      if (size < len) break;
      const buf = chunks.length > 1 ? Buffer.concat(chunks) : chunks[0], msg = buf.subarray(0, len);
      chunks = buf.length > len ? [buf.subarray(len)] : [];
      size -= len;
      chain = chain.then(() => onMessage(sock, msg)).catch((e) => { console.error(e); sock.destroy(); });
    }
  });
}
tls.createServer({ key: fs.readFileSync(path.join(run, 'mongo-key.pem')), cert: fs.readFileSync(path.join(run, 'mongo-cert.pem')) }, serve)
  .listen(PORT, '127.0.0.1', () => console.log(`mongo stand-in listening on ${ME} (replica set ${RS})`));
net.createServer(serve).listen(PORT + 1, '127.0.0.1', () => console.log(`mongo stand-in without TLS on 127.0.0.1:${PORT + 1}`));
