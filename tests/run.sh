#!/bin/bash
# Tests the page through HTTP, started as the README starts it, on the rows of test user T1.
cd "$(dirname "$0")/.."
set -o pipefail
URL=$(./start.sh | tail -1) || exit 1
sql() { PGPASSWORD=webadmin psql -h 127.0.0.1 -U webadmin -d webadmin -qAtc "$1"; }
sql "DELETE FROM interface_config WHERE sDealerId = 'T1';
    INSERT INTO interface_config SELECT (json_populate_record(NULL::interface_config, json_object_agg(attname,
        CASE attname WHEN 'sdealerid' THEN 'T1' WHEN 'sdpautohold' THEN hold ELSE attname || n END))).*
    FROM pg_attribute, (VALUES (1, ''), (2, 'MANUAL'), (3, 'ON')) AS v (n, hold)
    WHERE attrelid = 'interface_config'::regclass AND attnum > 0 GROUP BY n, hold ORDER BY n"
cols=$(sql "SELECT attname FROM pg_attribute WHERE attrelid = 'interface_config'::regclass AND attnum > 0 ORDER BY attnum")
passed=0 failed=0
check() {
    if [ "$2" == "$3" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); printf 'FAIL: %s\n want: %q\n got:  %q\n' "$@"; fi
}
get() { curl -s -G "$URL" "$@"; }
# expect SKIP COLSEP ROWSEP: T1's rows without the columns that match SKIP, as the page writes them
expect() {
    local hold=(OFF ON AUTO) out= n c
    for n in 1 2 3; do
        [ $n -gt 1 ] && out+=$3
        for c in $cols; do
            [[ $c =~ $1 ]] && continue
            case $c in sdealerid) out+=T1$2 ;; sdpautohold) out+=${hold[n - 1]}$2 ;; *) out+=$c$n$2 ;; esac
        done
    done
    printf %s "$out"
}
fields() { head -1 <<<"$1" | tr -cd '|' | wc -c; }

# The columns of colSeqDiet, colSeqTWS or colSeqDef as Product and NewsSInterface choose
diet=$(get -d UserID=T1 -d Product=Diet -d NewsSInterface=1)
tws=$(get -d UserID=T1 -d Product=TWS -d NewsSInterface=1)
def=$(get -d UserID=T1 -d Product=Diet -d NewsSInterface=0)
check "Diet with news" "$(expect '^$' '|' $'\r\n')" "$diet"
check "TWS with news" "$(expect '^snewsmappedcategory$' '|' $'\r\n')" "$tws"
check "without news" "$(expect '^snews' '|' $'\r\n')" "$def"
check "fields of Diet, TWS, default" "72 71 51" "$(fields "$diet") $(fields "$tws") $(fields "$def")"
check "colsep and rowsep" "$(expect '^$' ';' '~')" "$(get -d UserID=T1 -d Product=Diet -d colsep=';' -d rowsep='~')"

# bDynamicMenuOnOff=1 calls the routine with 4 values, and with 5 when nLastUpdatedDate is given
check "front-end type" "$diet" "$(get -d UserID=T1 -d Product=Diet -d bDynamicMenuOnOff=1 -d nFrontEndType=1)"
check "last updated date" "$diet" \
    "$(get -d UserID=T1 -d Product=Diet -d bDynamicMenuOnOff=1 -d nFrontEndType=1 -d nLastUpdatedDate=20260101)"
check "user with no rows" "" "$(get -d UserID=NOBODY -d Product=Diet)"
check "200 requests, 20 at a time, each get the rows" "200" "$(seq 200 | xargs -P 20 -I{} curl -s -G "$URL" \
    -d UserID=T1 -d Product=Diet -d NewsSInterface=1 -o /dev/null -w '%{size_download}\n' | grep -cx "${#diet}")"

# The same query as Base64 (type=1) and TripleDES with WAVE_API_KEY (type=2)
q="run=$$$RANDOM&UserID=T1&NewsSInterface=1&Product=TWS"
key=$(sed -n 's/.*"WAVE_API_KEY" value="\([^"]*\)".*/\1/p' src/Web.config)
md5=$(printf %s "$key" | openssl dgst -md5 -r | cut -d' ' -f1)
check "type=1" "$tws" "$(get -d type=1 --data-urlencode "enct=$(printf %s "$q" | base64 -w0)")"
check "type=2" "$tws" \
    "$(get -d type=2 --data-urlencode "enct=$(printf %s "$q" | openssl enc -des-ede3 -K "$md5${md5:0:16}" -base64 -A)")"
check "type=1 not Base64: empty body" "200" "$(get -w '%{http_code}' -d type=1 -d enct=@@@)"
check "decoded query logged" "1" "$(cat src/Logs/*.log | grep -cF "Base64 decoded QS: $q")"

echo "$passed passed, $failed failed"
[ $failed -eq 0 ]
