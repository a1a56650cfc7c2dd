#!/usr/bin/env bash
# Tests the minimum-stock page as its users run it: start.sh serves it through Apache, on the test's own rows.
cd "$(dirname "$0")/.."
./start.sh >/dev/null || { echo "0 passed, 1 failed"; exit 1; }
mariadb pos <<'SQL'
DELETE FROM FormatParam WHERE LangID = 91;
DELETE FROM Materials WHERE MaterialID BETWEEN 9101 AND 9106;
DELETE FROM MaterialMinimumStock WHERE InventoryID BETWEEN 91 AND 93;
DELETE FROM StockCard WHERE InventoryID BETWEEN 91 AND 93;
INSERT INTO FormatParam VALUES (91, '#,##0.000');
INSERT INTO Materials VALUES (9101, 'T-B', 'Flour', 'kg'), (9102, 'T-A', 'Rice', 'bag'), (9103, 'T-C', 'Salt', 'g'),
  (9104, 'T-D', 'Oil', 'l'), (9105, 'T-E', 'Milk', 'box'), (9106, 'T-F', 'Egg', 'pc');
INSERT INTO MaterialMinimumStock VALUES (91, 9101, 1500), (91, 9102, 10), (91, 9103, 5), (91, 9104, 5), (91, 9105, 10),
  (92, 9106, 3), (93, 9104, 1);
INSERT INTO StockCard (InventoryID, MaterialID, MovementDate, Amount) VALUES (91, 9101, CURDATE() - INTERVAL 3 DAY, 1000),
  (91, 9101, CURDATE(), 234.5), (91, 9103, CURDATE(), 5), (91, 9104, CURDATE(), 8), (91, 9105, CURDATE(), 4),
  (91, 9105, CURDATE() + INTERVAL 1 DAY, 20), (92, 9102, CURDATE(), 100), (93, 9104, CURDATE(), 8);
SQL

passed=0 failed=0
check() { local name=$1; shift; if "$@"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $name"; fi; }
get() { body=$(curl -s -w '\n%{http_code} %{content_type}' "http://localhost:8080/MinimumStockDataXML.aspx?$1"); answer=${body##*$'\n'}; body=${body%$'\n'*}; }
head=$'\xef\xbb\xbf''<?xml version="1.0" encoding="utf-8"?><rows><page>1</page><total /><records />'
has() { [[ $body == *"$1"* ]]; }
lacks() { for text; do [[ $body != *"$text"* ]] || return 1; done; }
row() { echo -n "<row id=\"$1\"><cell>$1</cell><cell><![CDATA[$2]]></cell><cell><![CDATA[$3]]></cell><cell>$4</cell><cell>$5</cell><cell>$6</cell></row>"; }

get 'action=load&inv=91&langId=91&staffId=1'
check "load answers text/xml" [ "$answer" = "200 text/xml" ]
check "load lists the materials below minimum by code, in the language's format" [ "$body" = "$head$(row 1 T-A Rice 10.000 0.000 bag)$(row 2 T-B Flour 1,500.000 1,234.500 kg)$(row 3 T-E Milk 10.000 4.000 box)</rows>" ]
check "materials at or above their minimum are left out" lacks T-C T-D
check "a movement after today does not count" has '<cell>4.000<'
check "another inventory's materials do not show" lacks T-F
check "another inventory's movements do not count" has '<cell>0.000<'

get 'action=load&inv=93&langId=91&staffId=1'
check "an inventory with nothing below minimum answers no row" [ "$answer $body" = "200 text/xml $head</rows>" ]
get 'inv=91&langId=91'
check "no action answers an empty body" [ "${answer%% *}:$body" = "200:" ]
get 'action=load&inv=x&langId=91&staffId=1'
check "an inv that is not a number answers 500" [ "${answer%% *}" = "500" ]

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
