// Stand-in for Azure Cosmos DB: starts @vercel/cosmosdb-server (HTTPS with its own certificate,
// data in memory) on 127.0.0.1, and scopes a query sent for one partition
// (x-ms-documentdb-partitionkey, as the .NET SDK sends with QueryRequestOptions.PartitionKey) to
// that partition, as Cosmos DB does (the package alone accepts such a query only when its text
// names the partition key path, and then searches every partition); answers the SDK's query-plan
// request for queries across partitions; answers a read of a missing item with 404.
//   node cosmos-server.js [port]
"use strict";
const { AsyncLocalStorage } = require("async_hooks");
const queryHandler = require("@vercel/cosmosdb-server/lib/handler/query-documents");
const Items = require("@vercel/cosmosdb-server/lib/account/items").default;

const partitionScope = new AsyncLocalStorage();

// Patched before the package's router reads the handler table.
const queryDocuments = queryHandler.default;
queryHandler.default = (account, req, res, params) => {
  if (String(req.headers["x-ms-cosmos-is-query-plan-request"]).toLowerCase() === "true") {
    return queryPlan();
  }
  const header = req.headers["x-ms-documentdb-partitionkey"];
  if (!header) {
    return queryDocuments(account, req, res, params);
  }
  const [value] = JSON.parse(header);
  req.headers["x-ms-documentdb-query-enablecrosspartition"] = "true";
  return partitionScope.run({ value }, () => queryDocuments(account, req, res, params));
};

// The plan the .NET SDK asks for before a query across partitions (where it cannot work one out
// itself): the one partition key range this server has, and no steps of its own, so the SDK sends
// the query as it is and the server answers it whole.
const queryPlan = () => ({
  partitionedQueryExecutionInfoVersion: 2,
  queryInfo: {
    distinctType: "None", top: null, offset: null, limit: null, orderBy: [], orderByExpressions: [],
    groupByExpressions: [], groupByAliases: [], aggregates: [], groupByAliasToAggregateType: {},
    rewrittenQuery: "", hasSelectValue: false, dCountInfo: null, hasNonStreamingOrderBy: false
  },
  queryRanges: [{ min: "", max: "FF", isMinInclusive: true, isMaxInclusive: false }]
});

// [{}] is PartitionKey.None: items without the key.
const samePartition = (itemValue, value) =>
  value !== null && typeof value === "object" ? itemValue === undefined : itemValue === value;

const query = Items.prototype.query;
Items.prototype.query = function scopedQuery(params, options) {
  const scope = partitionScope.getStore();
  if (!scope) {
    return query.call(this, params, options);
  }
  const view = Object.create(this);
  view._data = new Map([...this._data].filter(([, item]) => {
    const data = item.read();
    return data && samePartition(this._getPartition(data), scope.value);
  }));
  return query.call(view, params, options);
};

// A read of an item that is not there is answered 404 NotFound, as Cosmos DB does (the package's
// handler fails on the missing item when the collection has a partition key path).
const readHandler = require("@vercel/cosmosdb-server/lib/handler/read-document");
const partitionFromHeader = require("@vercel/cosmosdb-server/lib/utils/get-partition-from-header");
const readDocument = readHandler.default;
readHandler.default = (account, req, res, params) => {
  const collection = account.database(params.dbId).collection(params.collId);
  if (collection.read()) {
    const partitionKey = partitionFromHeader.parsePartitionKey(partitionFromHeader.default(req), params.docId);
    if (!collection.document(params.docId, partitionKey).read()) {
      res.statusCode = 404;
      return { code: "NotFound", message: "Entity with the specified id does not exist in the system.," };
    }
  }
  return readDocument(account, req, res, params);
};

const { createHttpsServer } = require("@vercel/cosmosdb-server");
const port = parseInt(process.argv[2] || "8081", 10);
const server = createHttpsServer().listen(port, "127.0.0.1", () => {
  const { address, port: bound } = server.address();
  console.log(`Cosmos DB stand-in listening on https://${address}:${bound}/`);
});
