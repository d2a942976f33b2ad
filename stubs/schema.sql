-- Stand-in for the ERP's tables on PostgreSQL, behind the report server's stand-in: only the
-- columns that the report's SQL names, with fixed-width codes as the ERP keeps them, and the two
-- Oracle functions that PostgreSQL lacks. Loading it again starts the tables anew.
DROP TABLE IF EXISTS WBBEW, WBBST, ABFOLGE, LIEFDAT, WTGEW;

CREATE TABLE WBBEW (
    WBEWMANDANT char(2), WBEWRWKRS char(2), WBEWRWLFD char(6), WBEWPOS char(4),
    WBEWAUFKRS char(2), WBEWAUFLFD char(6), WBEWAUFPOS char(3), WBEWAFOLGE char(3),
    WBEWKUNDNR char(8), WBEWART char(20), WBEWFARBE char(10), WBEWVAR char(3),
    WBEWBS char(2), WBEWFC char(8), WBEWWAKZ char(1), WBEWLO char(2),
    WBEWMTR numeric(12), WBEWBUCHDAT char(8), WBEWWERTDAT char(8)
);

CREATE TABLE WBBST (
    WBBMANDANT char(2), WBBRWKRS char(2), WBBRWLFD char(6), WBBPOS char(4),
    WBBEINDAT char(8), WBBDPART char(40),
    WBBWBMNRKRS char(2), WBBWBMLFDNR char(4), WBBWBMPOS char(2)
);

CREATE TABLE ABFOLGE (
    ABFMANDANT char(2), ABFAUFKRS char(2), ABFAUFLFD char(6), ABFAUFPOS char(3), ABFAFOLGE char(3),
    ABFLIEFNR char(8)
);

CREATE TABLE LIEFDAT (LSMANDANT char(2), LSLIEFNR char(8), LSNAME1 char(40));

CREATE TABLE WTGEW (
    WTGMANDANT char(2), WTGKUNDNR char(8), WTGART char(20), WTGVAR char(3), WTGFDISM numeric(5)
);

CREATE OR REPLACE FUNCTION DECODE(value text, search text, result text, otherwise text) RETURNS text
    AS $$ SELECT CASE WHEN value = search THEN result ELSE otherwise END $$ LANGUAGE sql IMMUTABLE;

CREATE OR REPLACE FUNCTION TO_NUMBER(value text) RETURNS numeric
    AS $$ SELECT value::numeric $$ LANGUAGE sql IMMUTABLE;
