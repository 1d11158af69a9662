-- Part of the Wintegra DB2 client stand-in: the DB2 built-in functions that PostgreSQL 15 lacks,
-- in the forms DB2StorageData.cs uses them. Apply once per database, as a superuser (the cast).

CREATE FUNCTION nvl(anycompatible, anycompatible) RETURNS anycompatible
    LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, $2)';

CREATE FUNCTION empty_blob() RETURNS bytea
    LANGUAGE sql IMMUTABLE AS $$SELECT ''::bytea$$;

-- The document's UTF-8 bytes: CAST(XML2CLOB(x) AS BLOB(n)) becomes a bytea cast of them.
CREATE FUNCTION xml2clob(xml) RETURNS bytea
    LANGUAGE sql IMMUTABLE AS $$SELECT convert_to($1::text, 'UTF8')$$;

-- Zero-padded digits of a number (DB2 pads to the type's precision; callers keep the last digits).
CREATE FUNCTION digits(integer) RETURNS text
    LANGUAGE sql IMMUTABLE AS $$SELECT lpad(abs($1)::text, 10, '0')$$;
CREATE FUNCTION digits(bigint) RETURNS text
    LANGUAGE sql IMMUTABLE AS $$SELECT lpad(abs($1)::text, 19, '0')$$;

CREATE FUNCTION decode(integer, integer, xml, xml) RETURNS xml
    LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN $1 = $2 THEN $3 ELSE $4 END';

CREATE FUNCTION xmltext(text) RETURNS xml
    LANGUAGE sql IMMUTABLE AS $$SELECT replace(replace(replace($1, '&', '&amp;'), '<', '&lt;'), '>', '&gt;')::xml$$;

-- substr over a number works on its text, as DB2 casts it.
CREATE FUNCTION substr(integer, integer, integer) RETURNS text
    LANGUAGE sql IMMUTABLE AS 'SELECT substr($1::text, $2, $3)';
CREATE FUNCTION substr(bigint, integer, integer) RETURNS text
    LANGUAGE sql IMMUTABLE AS 'SELECT substr($1::text, $2, $3)';

-- A document stored from bytes (XmlDocument.Save output: UTF-8, maybe with a BOM).
CREATE FUNCTION bytea_to_xml(bytea) RETURNS xml
    LANGUAGE sql IMMUTABLE AS $$SELECT xmlparse(document ltrim(convert_from($1, 'UTF8'), chr(65279)))$$;
CREATE CAST (bytea AS xml) WITH FUNCTION bytea_to_xml(bytea) AS ASSIGNMENT;
